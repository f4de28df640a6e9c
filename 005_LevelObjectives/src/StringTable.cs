/*
 * Returns strings by integer key. On first use it reads them from an embedded manifest resource,
 * and it caches results in an open-addressing table. The static constructor classifies the calling
 * stack frame and folds the outcome into tamperState and callerFlags. Decode consumes tamperState
 * once to derive seed, which locates each record and unmasks its key bytes. A record is
 * XOR-decrypted with a linear congruential keystream, may be XORed with the assembly's public key
 * token, may be decompressed, and is then read as one byte per char or as UTF-16. Get serializes
 * all of this under a lock on the cache.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

internal static partial class StringTable
{
  /// <summary>
  /// Added to by the constructor, then read and zeroed by Decode when the reader is first opened.
  /// </summary>
  private static int tamperState;
  private static byte[] publicKeyToken;
  private static byte[] sharedKey;
  /// <summary>
  /// Bits set by the constructor according to the caller's type; Decode tests a mask over them.
  /// </summary>
  private static jh callerFlags;
  /// <summary>
  /// Built up while the reader is set up. Decode compares it with constants to choose among an
  /// early three-character result, the token pass, single-byte text and number formatting.
  /// </summary>
  private static int checkState;
  /// <summary>
  /// Null until the first Decode, and null again once the cache reaches a set count; the next miss
  /// then reopens the resource.
  /// </summary>
  private static ResourceReader reader;
  private static StringCache cache;
  /// <summary>
  /// Used only when the resource header gives no shared key; -1 means every record stores its own
  /// key length.
  /// </summary>
  private static short keyLength;
  /// <summary>
  /// Computed each time the reader is opened and reused by later Decode calls while it stays open.
  /// </summary>
  private static int seed;

  [MethodImpl(MethodImplOptions.NoInlining)]
  static StringTable()
  {
    int key;
    int salt = 1217185578;
    int offset = 302943711 - salt;
    cache = new StringCache(salt + -2131423787 - offset);
    int depth = 2;
    var trace = new StackTrace();
    // Frame 2 of a fresh trace is examined; if that frame does not exist, a new trace is taken and
    // frame 1 is used. depth then drops to 0, so later "+ depth" and "- depth" terms change
    // nothing.
    int frameIndex = depth;
    var frame = trace.GetFrame(depth);
    depth -= 2;
    if (frame == null)
    {
      trace = new StackTrace();
      frameIndex = 1;
      frame = trace.GetFrame(frameIndex);
    }
    key = -~~-(-~-~~(429324871 - salt + offset)) ^ -~~-(-~-~~(-600334978 + salt ^ offset));
    var method = frame?.GetMethod();
    if (frame != null)
    {
      key ^= -~-~~-~-(-~~((salt ^ 1799945825) + offset));
    }
    var m = method?.DeclaringType;
    // A RuntimeMethodHandle caller sets jmz. A frame with no declaring type sets jna or jni,
    // depending on IsFrameworkCaller for the next frame. Any other type sets jna. Each branch XORs
    // a different constant into key.
    if (m == typeof(RuntimeMethodHandle))
    {
      key ^= 302944518 - salt - offset + depth;
      callerFlags |= jh.jmz;
    }
    else if (m == null)
    {
      if (IsFrameworkCaller(trace, frameIndex))
      {
        key ^= -~~-~-~-~(2129830790 ^ salt ^ offset) - depth;
        callerFlags |= jh.jna;
      }
      else
      {
        key ^= -~~-(-~-~~-~(302906665 - salt - offset));
        callerFlags |= jh.jni;
      }
    }
    else
    {
      key ^= ~-~-(-~~-~((salt ^ 2129730638) + offset)) - depth;
      callerFlags |= jh.jna;
    }
    tamperState += key;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  internal static string Get(int key)
  {
    // The lock serializes both the cache and every shared static used by Decode, including the
    // reader position. A hit returns at once; a miss decodes and asks for the result to be cached.
    lock (cache)
    {
      return cache.Find(key) ?? Decode(key, true);
    }
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private static string Decode(int key, bool cacheResult)
  {
    int k1 = 967957642;
    int k2 = -1832378358 + k1;
    int chars;
    int state;
    int position;
    int word;
    byte[] keyBytes;
    // Normally runs once. A redirect record whose target key is not cached goes round again with
    // the new key, reusing seed because reader is now set.
    while (true)
    {
      if (reader == null)
      {
        Assembly executing = Assembly.GetExecutingAssembly();
        checkState |= (k1 ^ -182234212) - k2;
        var resourceName = new StringBuilder();
        chars = 639875366 - k1 ^ k2;
        resourceName.Append((char)(chars >> 16)).Append((char)chars);
        chars = (1782382591 ^ k1) + k2;
        resourceName.Append((char)chars).Append((char)(chars >> 16));
        chars = 640547113 - k1 - k2;
        resourceName.Append((char)chars).Append((char)(chars >> 16));
        chars = -708181990 ^ k1 ^ k2;
        resourceName.Append((char)chars).Append((char)(chars >> 16));
        chars = -103528734 + k1 + k2;
        resourceName.Append((char)chars);
        Stream resource = executing.GetManifestResourceStream(resourceName.ToString());
        int depth = 2;
        var trace = new StackTrace();
        checkState ^= k1 ^ -171427496 ^ k2 | depth;
        int frameIndex = depth;
        var frame = trace.GetFrame(depth);
        depth -= 2;
        if (frame == null)
        {
          trace = new StackTrace();
          frameIndex = 1;
          frame = trace.GetFrame(frameIndex);
        }
        var method = frame?.GetMethod();
        checkState ^= depth + (-103536798 + k1 + k2);
        var callerType = method?.DeclaringType;
        if (frame == null)
        {
          checkState ^= k1 ^ -171214675 ^ k2;
        }
        // trace was just constructed and is never null, so the XOR with 32 below happens exactly
        // when this flag ends up true.
        bool trusted = callerType == typeof(RuntimeMethodHandle);
        checkState ^= k1 + -103536766 + k2;
        if (!trusted)
        {
          trusted = callerType == null;
          if (trusted)
          {
            if (IsFrameworkCaller(trace, frameIndex))
            {
              trusted = false;
            }
            else
            {
              checkState ^= 103756209 - k1 - k2;
            }
          }
        }
        if (trusted == (trace != null))
        {
          checkState ^= 32;
        }
        checkState ^= k1 ^ -171427464 ^ k2 | 1 + depth;
        reader = new ResourceReader(resource);
        // The first header value, once unmasked, is a length. A non-zero value means that many
        // bytes form one key shared by all records; zero means a second value gives keyLength.
        short keyCount = (short)(reader.ReadInt16() ^ (short)~-~-(-~~-(-~~(k1 + -103530070 + k2))));
        if (keyCount == 0)
        {
          keyLength = (short)(reader.ReadInt16() ^ (short)(-~-~~-(-~~-~(103513266 - k1 ^ k2))));
        }
        else
        {
          sharedKey = reader.ReadBytes(keyCount);
        }
        publicKeyToken = GetPublicKeyToken(GetName(executing));
        state = tamperState;
        state ^= (k1 ^ 2040617102) + k2;
        // tamperState is zeroed after use, so it feeds only this derivation.
        tamperState = 0;
        int mix = state;
        int accumulator = 0;
        // The loop folds every int it gets from values into mix, and accumulator adds mix >> 3
        // after each step. The call in finally runs even if the loop throws.
        mx<int> values = ((hq<int>)new bf.bg(1832378356 - k1 | k2) { aic = mix }).__n723bea4e892bf08891d301d2();
        try
        {
          while (((fm)values).__n9242d39abc2bc46b49c9b3ef())
          {
            int value = values.__n9242d39abc2bc46b49c9b3ef();
            mix ^= value + accumulator;
            accumulator += mix >> 3;
          }
        }
        finally
        {
          if (values != null)
          {
            values.__n0aa6fb43fed6d2541f8b48e7();
          }
        }
        int product = (-103531633 + k1 + k2) * mix % (126914051 - k1 ^ k2);
        int derived = (-1987749855 ^ k1) + k2 ^ product;
        state ^= -~~-(-~~-(-~~(k1 + 373628063 ^ k2)));
        state = derived + state;
        checkState = checkState & 2100813672 - k1 + k2 ^ (k1 ^ -171427174 ^ k2);
        seed = state;
        // If callerFlags has none of the masked bits, checkState is forced to a fixed value that
        // steers the branches below.
        if (((int)callerFlags & -~~-(-~-~~(103536911 - k1 - k2))) == 0)
        {
          checkState = k1 + -103492964 + k2;
        }
      }
      else
      {
        state = seed;
      }

      // At this one checkState value, a three-character string is returned without reading a
      // record.
      if (checkState == (103494584 - k1 ^ k2))
      {
        char[] error = new char[3];
        error[0] = (char)((171433806 ^ k1) + k2);
        error[1] = '0';
        error[2] = (char)(k1 + -1832378302 ^ k2);
        return new string(error);
      }

      // The record offset mixes key, state and constants; the stream is then positioned there
      // before any read.
      position = key ^ -1154985135 - k1 - k2 ^ state;
      position ^= k1 + 702098392 + k2;
      reader.BaseStream().Position = position;
      if (sharedKey != null)
      {
        keyBytes = sharedKey;
      }
      else
      {
        short storedCount;
        if (keyLength == -1)
        {
          storedCount = (short)(reader.ReadInt16() ^ (103531486 - k1 ^ k2) ^ position);
        }
        else
        {
          storedCount = keyLength;
        }
        if (storedCount == 0)
        {
          keyBytes = null;
        }
        else
        {
          keyBytes = reader.ReadBytes(storedCount);
          for (int i = 0; i != keyBytes.Length; i++)
          {
            // Byte i is XORed with one byte of seed, cycling from low to high. For i = 5, the
            // shift is (5 & 3) << 3 = 8, so the second-lowest byte is used.
            keyBytes[i] ^= (byte)(seed >> ((i & 3) << 3));
          }
        }
      }

      word = reader.ReadInt32() ^ position ^ -~-~-~~-~((537146894 ^ k1) - k2) ^ state;
      // This sentinel word marks a redirect. Its four bytes are assembled as [1]<<24, [3]<<16,
      // [0]<<8 and [2], then XORed with -key, giving the key to look up instead.
      if (word == (k1 + -103536928 | k2))
      {
        byte[] redirect = reader.ReadBytes(4);
        key = -1200633073 - k1 ^ k2 ^ state;
        key = (redirect[2] | redirect[3] << 16 | redirect[0] << 8 | redirect[1] << 24) ^ -key;
        string cached = cache.Find(key);
        if (cached != null)
        {
          return cached;
        }
        continue;
      }
      break;
    }

    // The top flag bits select single-byte text, compression and no-caching; masking them off
    // leaves the payload byte length.
    bool isAscii = (word & k1 + 315105290 - k2) != 0;
    bool isCompressed = (word & -1388847114 - k1 + k2) != 0;
    bool skipCache = (word & (k1 ^ -708304866) - k2) != 0;
    word &= -46669835 - k1 ^ k2;
    byte[] keyData = keyBytes;
    byte[] data = reader.ReadBytes(word);
    byte salt = keyData[1];
    int total = data.Length;
    // previous is (total + 11) ^ (salt + 7). For total = 4 and salt = 2, that is 15 ^ 9 = 6.
    byte previous = (byte)(total + 11 ^ salt + 7);
    uint generator = (keyData[0] | (uint)keyData[2] << 8) + ((uint)previous << 3);
    ushort pad = 0;
    for (int x = 0; x < total; x++)
    {
      // The generator steps once every two bytes and its top 16 bits fill pad. The even byte uses
      // pad's low byte and the odd byte uses its high byte after the shift.
      if ((x & 1) == 0)
      {
        generator = generator * (uint)(-103322913 + k1 + k2) + (uint)((-183416867 ^ k1) - k2);
        pad = (ushort)(generator >> 16);
      }
      byte low = (byte)pad;
      pad >>= 8;
      byte encrypted = data[x];
      data[x] = (byte)(salt ^ encrypted ^ previous + 3 ^ low);
      // previous takes the encrypted byte, so each output also depends on the input byte before
      // it.
      previous = encrypted;
    }
    byte[] plain = data;
    // When a token exists, this pass runs only if checkState equals the constant. Token bytes
    // cycle every 8 positions and are rotated left by 3 bits, so 0x81 becomes 0x0C.
    if (publicKeyToken != null != !(checkState == (-1833986168 + k1 ^ k2)))
    {
      for (int w = 0; w < word; w++)
      {
        byte tokenByte = publicKeyToken[w & 7];
        tokenByte = (byte)(tokenByte << 3 | tokenByte >> 5);
        plain[w] = (byte)(plain[w] ^ tokenByte);
      }
    }
    int marker = checkState - 12;
    byte[] decoded;
    int decodedLength;
    if (!isCompressed)
    {
      decoded = plain;
      decodedLength = word;
    }
    else
    {
      // The first four plain bytes give the decompressed length in byte order [1], [0], [3], [2]
      // from high to low; decompression starts after them.
      decodedLength = plain[2] | plain[0] << 16 | plain[3] << 8 | plain[1] << 24;
      decoded = new byte[decodedLength];
      Decompress(plain, 4, decoded);
    }
    string text;
    if (isAscii && marker == 1833986160 - k1 + k2)
    {
      char[] letters = new char[decodedLength];
      for (int index = 0; index < decodedLength; index++)
      {
        letters[index] = (char)decoded[index];
      }
      text = new string(letters);
    }
    else
    {
      // Decodes the whole array as little-endian UTF-16.
      text = Encoding.Unicode.GetString(decoded, 0, decoded.Length);
    }
    // Shift binds looser than addition, so the whole sum is shifted by 5 before it is added. A
    // result off the constant replaces text with a number formatted by a one-character format
    // string.
    marker += -1832378231 + k1 - k2 + (marker & 3) << 5;
    if (marker != (-170870652 ^ k1 ^ k2))
    {
      int number = word + key ^ k1 + -102600358 + k2 ^ marker & (-171432685 ^ k1 ^ k2);
      var format = new StringBuilder();
      chars = 1832378446 - k1 + k2;
      format.Append((char)(byte)chars);
      text = number.ToString(format.ToString());
    }
    // Cached text is interned first. When the count reaches a fixed value, the reader and key
    // material are dropped, so the next miss reopens the resource and derives seed again.
    if (!skipCache & cacheResult)
    {
      text = string.Intern(text);
      cache.Add(key, text);
      if (cache.Count() == (-171430316 ^ k1 ^ k2))
      {
        reader.Close();
        reader = null;
        sharedKey = null;
        publicKeyToken = null;
      }
    }
    return text;
  }

  /// <summary>
  /// If GetName throws, the name is parsed from FullName instead.
  /// </summary>
  private static AssemblyName GetName(Assembly assembly)
  {
    try
    {
      return assembly.GetName();
    }
    catch
    {
      return new AssemblyName(assembly.FullName);
    }
  }

  /// <summary>
  /// An empty token becomes null, so callers need only test for null.
  /// </summary>
  private static byte[] GetPublicKeyToken(AssemblyName name)
  {
    byte[] pkt = name.GetPublicKeyToken();
    if (pkt != null && pkt.Length == 0)
      pkt = null;
    return pkt;
  }

  /// <summary>
  /// Inspects the frame just after index. It returns true only when that method's declaring-type
  /// assembly has an 8-byte token with the first and last bytes given here.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  private static bool IsFrameworkCaller(StackTrace trace, int index)
  {
    var frame = trace.GetFrame(index + 1);
    var assembly = frame?.GetMethod()?.DeclaringType?.Assembly;
    if (assembly != null)
    {
      var name = GetName(assembly);
      var pkt = GetPublicKeyToken(name);
      if (pkt != null && pkt.Length == 8 && pkt[0] == 183 && pkt[7] == 137)
        return true;
    }
    return false;
  }

  /// <summary>
  /// Control bits are read from the least significant bit upward, with a new control byte every
  /// eight items. A set bit means two bytes: length (b0 &gt;&gt; 2) + 3 and distance (b0 &lt;&lt; 8
  /// | b1) &amp; 1023, so 0x08 0x05 copies 5 bytes from 5 back. A clear bit copies one literal.
  /// Copying goes byte by byte, so overlapping runs repeat, and a distance reaching before the
  /// start ends decoding.
  /// </summary>
  private static void Decompress(byte[] source, int offset, byte[] target)
  {
    int s = 0;
    int length = target.Length;
    int k = 0;
    int num = 128;
    while (s < length)
    {
      if ((num <<= 1) == 256)
      {
        num = 1;
        k = source[offset++];
      }

      if ((k & num) != 0)
      {
        int len = (source[offset] >> 2) + 3;
        int pos = ((int)source[offset] << 8 | (int)source[offset + 1]) & 1023;
        offset += 2;
        int pos2 = s - pos;
        if (pos2 < 0)
          break;

        while ((len = len - 1) >= 0 && s < length)
          target[s++] = target[pos2++];
        continue;
      }

      target[s++] = source[offset++];
    }
  }

  private sealed class ResourceReader
  {
    private Stream stream;
    private byte[] buffer;

    public ResourceReader(Stream source)
    {
      stream = source;
      buffer = new byte[4];
    }

    public Stream BaseStream()
    {
      return stream;
    }

    /// <summary>
    /// Values are read little-endian from the shared four-byte buffer.
    /// </summary>
    public short ReadInt16()
    {
      Fill(2);
      return (short)((int)buffer[0] | (int)buffer[1] << 8);
    }

    public int ReadInt32()
    {
      Fill(4);
      return (int)buffer[0] | (int)buffer[1] << 8 | (int)buffer[2] << 16 | (int)buffer[3] << 24;
    }

    private void ThrowEndOfStream()
    {
      throw new EndOfStreamException();
    }

    private void Fill(int count)
    {
      int offset = 0, read = 0;
      if (count == 1)
      {
        read = stream.ReadByte();
        if (read == -1)
          ThrowEndOfStream();
        buffer[0] = (byte)read;
        return;
      }
      do
      {
        // Read may return fewer bytes than asked, so it loops until count bytes are in; a
        // zero-byte read raises EndOfStreamException.
        read = stream.Read(buffer, offset, count - offset);
        if (read == 0)
          ThrowEndOfStream();
        offset += read;
      }
      while (offset < count);
    }

    public void Close()
    {
      var current = stream;
      stream = null;
      current?.Close();
      buffer = null;
    }

    /// <summary>
    /// At end of stream it returns a shorter array rather than throwing. A negative count is
    /// rejected.
    /// </summary>
    public byte[] ReadBytes(int a)
    {
      if (a < 0)
        throw new ArgumentOutOfRangeException();

      byte[] b = new byte[a];
      int offset = 0;

      do
      {
        int n = stream.Read(b, offset, a);
        if (n == 0)
          break;
        offset += n;
        a -= n;
      }
      while (a > 0);

      if (offset != b.Length)
      {
        byte[] c = new byte[offset];
        Buffer.BlockCopy(b, 0, c, 0, offset);
        b = c;
      }

      return b;
    }
  }

  internal sealed class StringCache
  {
    private Entry[] entries;
    private int count;

    public StringCache()
    {
      entries = new Entry[16];
    }

    /// <summary>
    /// The size is the smallest power of two at least 16 and at least twice capacity: 20 gives 40,
    /// which gives 64. If doubling overflows, the size falls back to 16.
    /// </summary>
    public StringCache(int capacity)
    {
      int size = 16;
      capacity <<= 1;
      while (size < capacity && size > 0)
        size <<= 1;
      if (size < 0)
        size = 16;
      entries = new Entry[size];
    }

    public int Count()
    {
      return count;
    }

    private void Grow()
    {
      var prev = entries;
      int m = prev.Length;
      int h = m * 2;
      // If doubling overflows, the table is left as it is.
      if (h <= 0)
        return;
      var next = new Entry[h];
      int j = 0;
      for (int e = 0; e < m; e++)
      {
        string k = prev[e].Value;
        if (k == null)
          continue;

        int r = prev[e].Key;
        int d = r & h - 1;
        while (true)
        {
          if (next[d].Value == null)
          {
            next[d].Value = k;
            next[d].Key = r;
            j++;
            break;
          }
          ++d;
          if (d >= h)
            d = 0;
        }
      }
      entries = next;
      count = j;
    }

    public string Find(int key)
    {
      var table = entries;
      int length = table.Length;
      // The length is a power of two, so the mask picks a slot. Probing moves forward with
      // wraparound and stops at a key match or at an empty slot.
      int slot = key & length - 1;
      string result = null;
      while (true)
      {
        if (table[slot].Key == key)
        {
          result = table[slot].Value;
          break;
        }
        if (table[slot].Value == null)
          break;
        ++slot;
        if (slot >= length)
          slot = 0;
      }
      return result;
    }

    public void Add(int key, string value)
    {
      var prev = entries;
      int length = prev.Length;
      int num1 = length >> 1, num2 = key & length - 1;
      while (true)
      {
        int num3 = prev[num2].Key;
        bool isAnyEmpty = prev[num2].Value == null;
        // A matching key has its value replaced without changing count; otherwise the first empty
        // slot is filled.
        if (num3 == key || isAnyEmpty)
        {
          prev[num2].Value = value;
          if (isAnyEmpty)
          {
            prev[num2].Key = key;
            ++count;
            // Growing once more than half the slots are used keeps empty slots available, which is
            // what ends the probe loops in Find and Add.
            if (count > num1)
              Grow();
          }
          break;
        }
        ++num2;
        if (num2 >= length)
          num2 = 0;
      }
    }

    internal struct Entry
    {
      public int Key;
      public string Value;
    }
  }
}
