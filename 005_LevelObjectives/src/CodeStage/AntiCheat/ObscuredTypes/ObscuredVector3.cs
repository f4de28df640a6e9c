using System;
using UnityEngine;
using CodeStage.AntiCheat.Detectors;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	/// <summary>
	/// Provides way to defeat memory cheaters of Vector3 values.
	/// </summary>
	[Serializable]
	public struct ObscuredVector3
	{
		#region field with inspector binding
		/// <summary>
		/// Key this instance was encrypted with. It can differ from the static key after
		/// RandomizeCryptoKey or SetNewCryptoKey.
		/// </summary>
		[SerializeField] int currentCryptoKey;
		[SerializeField] RawEncryptedVector3 hiddenValue;
		/// <summary>
		/// Plain copy kept only while the detector runs, so reads can compare against it. Zero
		/// counts as no copy recorded.
		/// </summary>
		[SerializeField] Vector3 fakeValue;
		/// <summary>
		/// False for a default-constructed struct; InternalDecrypt then sets it up lazily as an
		/// encrypted zero.
		/// </summary>
		[SerializeField] bool inited;
		#endregion

		/// <summary>
		/// Only the implicit conversion calls this, so the value must already be encrypted with the
		/// static key that gets recorded as this instance's key.
		/// </summary>
		private ObscuredVector3(RawEncryptedVector3 value)
		{
			currentCryptoKey = cryptoKey;
			hiddenValue = value;
			fakeValue = fakeVector3Zero;
			inited = true;
		}
		
		/// <summary>
		/// The component accessors run InternalDecrypt's lazy set-up first, so a default instance
		/// reads zero and keeps written components.
		/// </summary>
		public float x
		{
			get
			{
				if (!inited) InternalDecrypt();
				float realValue = Decrypt(hiddenValue.x);
				
				// A fake copy equal to zero skips the check. This includes a vector that really is
				// zero.
				if (ObscuredCheatingDetector.IsRunning() && !fakeValue.Equals(fakeVector3Zero))
				{
					bool cheatingDetected;
					// Only this component is compared. A gap above vector3Epsilon reports
					// cheating, but the decrypted value is still returned.
					if (Math.Abs(realValue - fakeValue.x) > ObscuredCheatingDetector.Instance.vector3Epsilon)
						cheatingDetected = true;
					else
						cheatingDetected = false;
			
					if (cheatingDetected)
						ObscuredCheatingDetector.Instance.OnCheatingDetected();
				}

				return realValue;
			}
			set
			{
				if (!inited) InternalDecrypt();
				hiddenValue.x = Encrypt(value);

				// Set only while the detector runs. A write made before it starts leaves the fake
				// copy stale or zero.
				if (ObscuredCheatingDetector.IsRunning())
					fakeValue.x = value;
			}
		}
		
		public float y
		{
			get
			{
				if (!inited) InternalDecrypt();
				float realValue = Decrypt(hiddenValue.y);
				
				if (ObscuredCheatingDetector.IsRunning() && !fakeValue.Equals(fakeVector3Zero))
				{
					bool cheatingDetected;
					if (Math.Abs(realValue - fakeValue.y) > ObscuredCheatingDetector.Instance.vector3Epsilon)
						cheatingDetected = true;
					else
						cheatingDetected = false;
			
					if (cheatingDetected)
						ObscuredCheatingDetector.Instance.OnCheatingDetected();
				}
				
				return realValue;
			}
			set
			{
				if (!inited) InternalDecrypt();
				hiddenValue.y = Encrypt(value);
				
				if (ObscuredCheatingDetector.IsRunning())
					fakeValue.y = value;
			}
		}
		
		public float z
		{
			get
			{
				if (!inited) InternalDecrypt();
				float realValue = Decrypt(hiddenValue.z);
				
				if (ObscuredCheatingDetector.IsRunning() && !fakeValue.Equals(fakeVector3Zero))
				{
					bool cheatingDetected;
					if (Math.Abs(realValue - fakeValue.z) > ObscuredCheatingDetector.Instance.vector3Epsilon)
						cheatingDetected = true;
					else
						cheatingDetected = false;
			
					if (cheatingDetected)
						ObscuredCheatingDetector.Instance.OnCheatingDetected();
				}
				
				return realValue;
			}
			set
			{
				if (!inited) InternalDecrypt();
				hiddenValue.z = Encrypt(value);
				
				if (ObscuredCheatingDetector.IsRunning())
					fakeValue.z = value;
			}
		}

		/// <summary>
		/// Gets or sets the x, y or z component by index 0, 1 or 2.
		/// </summary>
		public float this[int index]
		{
			get
			{
				// Any index other than 0, 1 or 2 throws, for both get and set.
				switch (index)
				{
					case 0: return x;
					case 1: return y;
					case 2: return z;
					default:
						throw new IndexOutOfRangeException("Invalid ObscuredVector3 index: ");
				}
			}
			set
			{
				switch (index)
				{
					case 0:
						x = value;
						break;
					case 1:
						y = value;
						break;
					case 2:
						z = value;
						break;
					default:
						throw new IndexOutOfRangeException("Invalid ObscuredVector3 index: ");
				}
			}
		}
		
		#region static obfuscating methods and properties
		/// <summary>
		/// Shared by all instances. Key 0 passed to Encrypt or Decrypt means "use this key", so 0
		/// can never be an explicit key.
		/// </summary>
		private static int cryptoKey = 120207;
		private static readonly Vector3 fakeVector3Zero = Vector3.zero;
		/// <summary>
		/// Call it before instantiating anything obscured to encrypt with custom key and avoid automatic key generation.
		/// </summary>
		public static void SetNewCryptoKey(int newKey) { cryptoKey = newKey; }
		/// <summary>
		/// Manually encrypts Vector3 value with default or manually defined crypto key.
		/// </summary>
		public static RawEncryptedVector3 Encrypt(Vector3 value) { return Encrypt(value, 0); }
		/// <summary>
		/// Manually encrypts Vector3 value with specified crypto key.
		/// </summary>
		public static RawEncryptedVector3 Encrypt(Vector3 value, int key)
		{
			// 0 is the sentinel for the static key.
			if (key == 0)
				key = cryptoKey;
			
			RawEncryptedVector3 encrypted;
			encrypted.x = ObscuredFloat.Encrypt(value.x, key);
			encrypted.y = ObscuredFloat.Encrypt(value.y, key);
			encrypted.z = ObscuredFloat.Encrypt(value.z, key);
			return encrypted;
		}
		/// <summary>
		/// Manually decrypts Vector3 value with default or manually defined crypto key.
		/// </summary>
		public static Vector3 Decrypt(RawEncryptedVector3 encrypted) { return Decrypt(encrypted, 0); }
		/// <summary>
		/// Manually decrypts Vector3 value with specified crypto key.
		/// </summary>
		public static Vector3 Decrypt(RawEncryptedVector3 encrypted, int key)
		{
			if (key == 0)
				key = cryptoKey;
			
			Vector3 value;
			value.x = ObscuredFloat.Decrypt(encrypted.x, key);
			value.y = ObscuredFloat.Decrypt(encrypted.y, key);
			value.z = ObscuredFloat.Decrypt(encrypted.z, key);
			return value;
		}
        #endregion
        #region public methods
        /// <summary>
        /// Forces instance to re-encrypt it's value with new crypto key.
		/// Could be useful along with SetNewCryptoKey() method to make already serialized encrypted values unreadable for the new application session.
 		/// </summary>
		public void ApplyNewCryptoKey()
        {
			// Re-encrypts only when the static key changed since this instance was encrypted.
			if (currentCryptoKey != cryptoKey)
			{
				// Decrypt must run before currentCryptoKey is overwritten, because InternalDecrypt
				// reads with the old key.
				hiddenValue = Encrypt(InternalDecrypt(), cryptoKey);
				currentCryptoKey = cryptoKey;
			}
        }

		/// <summary>
		/// Use it to set random crypto key for just instantiated and not yet used obscured variable to make it's initial value unpredictable.
		/// Useful to obscure default values in serializable classes, since they can't have user-defined constructors.
		/// Tip: follow with ApplyNewCryptoKey() later (for example, when you are going to save game during current session) to avoid issue with remembered first random value.
		/// </summary>
		public void RandomizeCryptoKey()
		{
			// Decrypt while the old key is still in place; the key is replaced below.
			Vector3 decrypted = InternalDecrypt();

            do
            {
                // The upper bound is exclusive, so int.MaxValue is never picked. Zero is rejected
                // because it would mean the static key.
                currentCryptoKey = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
            } while (currentCryptoKey == 0); // 0 forces to use default cryptoKey, avoid that
            hiddenValue = Encrypt(decrypted, currentCryptoKey);
		}

		/// <summary>
		/// Returns encrypted value.
		/// </summary>
		public RawEncryptedVector3 GetEncrypted()
		{
			// Moves the value onto the static key first, so the returned raw data decrypts with
			// the static key.
			ApplyNewCryptoKey();
			return hiddenValue;
		}

		/// <summary>
		/// Sets encrypted value directly, use it along with GetEncrypted() method to avoid exposure of real value during serialization.
		/// </summary>
		/// <param name="value">Encrypted value</param>
		public void SetEncrypted(RawEncryptedVector3 value)
		{
			// The raw value must be encrypted with this instance's current key, which is left
			// unchanged.
			inited = true;
			hiddenValue = value;

			// Refreshes the fake copy so the next read does not report the new value as tampering.
			if (ObscuredCheatingDetector.IsRunning())
				fakeValue = InternalDecrypt();
		}
		#endregion

		#region private methods
		private Vector3 InternalDecrypt()
		{
			// lazy initialization
			if (!inited)
			{
				// A default struct holds zero ints. Encrypting a real zero makes it decrypt to
				// Vector3.zero.
				currentCryptoKey = cryptoKey;
				hiddenValue = Encrypt(fakeVector3Zero, cryptoKey);
				fakeValue = fakeVector3Zero;
				inited = true;
			}

			Vector3 value;
			value.x = ObscuredFloat.Decrypt(hiddenValue.x, currentCryptoKey);
			value.y = ObscuredFloat.Decrypt(hiddenValue.y, currentCryptoKey);
			value.z = ObscuredFloat.Decrypt(hiddenValue.z, currentCryptoKey);

			if (ObscuredCheatingDetector.IsRunning() && !fakeValue.Equals(Vector3.zero))
			{
				bool cheatingDetected;
				// All three components must differ by less than epsilon, strictly.
				if (!CompareValues(value, fakeValue))
					cheatingDetected = true;
				else
					cheatingDetected = false;
			
				if (cheatingDetected)
					ObscuredCheatingDetector.Instance.OnCheatingDetected();
			}
			
			return value;
		}

		private bool CompareValues(Vector3 decrypted, Vector3 fakeCopy)
		{
			var epsilon = ObscuredCheatingDetector.Instance.vector3Epsilon;
			return (Math.Abs(decrypted.x - fakeCopy.x) < epsilon && Math.Abs(decrypted.y - fakeCopy.y) < epsilon && Math.Abs(decrypted.z - fakeCopy.z) < epsilon);
		}

		private float Decrypt(int value)
        {
			// Whichever branch runs, the key used always ends up as currentCryptoKey.
			int usedKey = cryptoKey;
			if (currentCryptoKey != cryptoKey)
				usedKey = currentCryptoKey;

			float floatVal = ObscuredFloat.Decrypt(value, usedKey);
			return floatVal;
		}

		private int Encrypt(float value)
        {
			// As in Decrypt, the key used is always currentCryptoKey.
			int usedKey = cryptoKey;
			if (currentCryptoKey != cryptoKey)
				usedKey = currentCryptoKey;

			int encrypted = ObscuredFloat.Encrypt(value, usedKey);
			return encrypted;
        }
		#endregion
		
		#region operators, overrides, etc.

		/// <summary>
		/// Shortcut method that allows implicitly convert unity Vector3 variables to obscured ones like "hp = 100;"
		/// </summary>
		public static implicit operator ObscuredVector3(Vector3 value)
		{
            // New instances always use the static key, whatever keys the operands had.
            ObscuredVector3 obscured = new ObscuredVector3(Encrypt(value, cryptoKey));
            if (ObscuredCheatingDetector.IsRunning())
				obscured.fakeValue = value;
			return obscured;
		}
		
		/// <summary>
		/// Shortcut method that allows implicitly convert ObscuredVector3 variables to regular Vector3 ones
		/// </summary>
		public static implicit operator Vector3(ObscuredVector3 value)
		{
			return value.InternalDecrypt();
		}

        /// <summary>
        /// Allows to add up unity Vector3 with obscured one like "Vector3 position = velocity + obscuredHP;"
        /// </summary>
        public static ObscuredVector3 operator +(ObscuredVector3 a, ObscuredVector3 b)
		{
			// Decrypting each operand runs its tamper check. The result is a fresh instance on the
			// static key.
			return (ObscuredVector3)(a.InternalDecrypt() + b.InternalDecrypt());
		}

		/// <summary>
		/// Allows to add up unity Vector3 with obscured one like "Vector3 position = velocity + obscuredHP;"
		/// </summary>
		public static ObscuredVector3 operator +(Vector3 a, ObscuredVector3 b)
		{
			return (ObscuredVector3)(a + b.InternalDecrypt());
		}

		/// <summary>
		/// Allows to add up unity Vector3 with obscured one like "Vector3 position = velocity + obscuredHP;"
		/// </summary>
		public static ObscuredVector3 operator +(ObscuredVector3 a, Vector3 b)
		{
			return (ObscuredVector3)(a.InternalDecrypt() + b);
		}

		/// <summary>
		/// Allows to subtract Vector3 affected ObscuredVector3 "Vector3 position = velocity - obscuredHP;"
		/// </summary>
		public static ObscuredVector3 operator -(ObscuredVector3 a, ObscuredVector3 b)
		{
			return (ObscuredVector3)(a.InternalDecrypt() - b.InternalDecrypt());
		}

		/// <summary>
		/// Allows to subtract Vector3 affected ObscuredVector3 "Vector3 position = velocity - obscuredHP;"
		/// </summary>
		public static ObscuredVector3 operator -(Vector3 a, ObscuredVector3 b)
		{
			return (ObscuredVector3)(a - b.InternalDecrypt());
		}

		/// <summary>
		/// Allows to subtract Vector3 affected ObscuredVector3 "Vector3 position = velocity - obscuredHP;"
		/// </summary>
		public static ObscuredVector3 operator -(ObscuredVector3 a, Vector3 b)
		{
			return (ObscuredVector3)(a.InternalDecrypt() - b);
		}
		
		/// <summary>
		/// Allows to negate ObscuredVector3 like "Vector3 position = -obscuredHP;"
		/// </summary>
		public static ObscuredVector3 operator -(ObscuredVector3 a)
		{
			return (ObscuredVector3)(-a.InternalDecrypt());
		}

		/// <summary>
		/// Allows to multiply unity Vector3 with obscured one like "Vector3 position = velocity * obscuredMultiplier;"
		/// </summary>
		public static ObscuredVector3 operator *(ObscuredVector3 a, float d)
		{
			return (ObscuredVector3)(a.InternalDecrypt() * d);
		}

		/// <summary>
		/// Allows to multiply unity Vector3 with obscured one like "Vector3 position = velocity * obscuredMultiplier;"
		/// </summary>
		public static ObscuredVector3 operator *(float d, ObscuredVector3 a)
		{
			return (ObscuredVector3)(d * a.InternalDecrypt());
		}

		/// <summary>
		/// Allows to divide unity Vector3 with obscured one like "Vector3 position = velocity / obscuredMultiplier;"
		/// </summary>
		public static ObscuredVector3 operator /(ObscuredVector3 a, float d)
		{
			return (ObscuredVector3)(a.InternalDecrypt() / d);
		}

		/// <summary>
		/// Allows to make direct comparisons between obscured and unity Vector3 values such as "if(vector3 == obscuredVector)"
		/// </summary>
		public static bool operator ==(ObscuredVector3 a, ObscuredVector3 b)
		{
			return a.InternalDecrypt() == b.InternalDecrypt();
		}

		/// <summary>
		/// Allows to make direct comparisons between obscured and unity Vector3 values such as "if(vector3 == obscuredVector)"
		/// </summary>
		public static bool operator ==(Vector3 a, ObscuredVector3 b)
		{
			return a == b.InternalDecrypt();
		}

		/// <summary>
		/// Allows to make direct comparisons between obscured and unity Vector3 values such as "if(vector3 == obscuredVector)"
		/// </summary>
		public static bool operator ==(ObscuredVector3 a, Vector3 b)
		{
			return a.InternalDecrypt() == b;
		}

		/// <summary>
		/// Allows to make direct comparisons between obscured and unity Vector3 values such as "if(obscuredVector != vector3)"
		/// </summary>
		public static bool operator !=(ObscuredVector3 a, ObscuredVector3 b)
		{
			return a.InternalDecrypt() != b.InternalDecrypt();
		}

		/// <summary>
		/// Allows to make direct comparisons between obscured and unity Vector3 values such as "if(obscuredVector != vector3)"
		/// </summary>
		public static bool operator !=(Vector3 a, ObscuredVector3 b)
		{
			return a != b.InternalDecrypt();
		}

		/// <summary>
		/// Allows to make direct comparisons between obscured and unity Vector3 values such as "if(obscuredVector != vector3)"
		/// </summary>
		public static bool operator !=(ObscuredVector3 a, Vector3 b)
		{
			return a.InternalDecrypt() != b;
		}

		public override bool Equals(object obj)
		{
			if (obj is ObscuredVector3)
				obj = ((ObscuredVector3)obj).InternalDecrypt();
			return InternalDecrypt().Equals(obj);
		}

		public override int GetHashCode()
        {
			// Hashes the decrypted value, so equal vectors hash alike whatever key each instance
			// uses.
			return InternalDecrypt().GetHashCode();
        }

        public override string ToString()
        {
			Vector3 decrypted = InternalDecrypt();
			return decrypted.ToString();
		}
		
		public string ToString(string format)
		{
			Vector3 decrypted = InternalDecrypt();
			return decrypted.ToString(format);
		}

        #endregion

        /// <summary>
        /// Holds the encrypted x, y and z components.
        /// Encrypted value can be safely read using GetEncrypted method.
        /// </summary>
        [Serializable]
		public struct RawEncryptedVector3
		{
			#region field with inspector binding
			/// <summary>
			/// ObscuredFloat-encrypted bits, readable only with the key they were encrypted with.
			/// </summary>
			public int x;
			public int y;
			public int z;
			#endregion
		}
	}
}
