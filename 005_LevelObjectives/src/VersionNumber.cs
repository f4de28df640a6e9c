using System;

/// <summary>
/// A dotted version such as "1.4.2", compared part by part as numbers. Missing parts count as 0, so
/// "1.4" equals "1.4.0"; a part that does not start with digits counts as 0.
/// </summary>
public class VersionNumber
{
	int[] m_Parts;
	string m_Text;

	public VersionNumber(string version)
	{
		m_Text = version ?? string.Empty;
		string[] parts = m_Text.Split('.');
		m_Parts = new int[parts.Length];
		for (int i = 0; i < parts.Length; i++)
		{
			m_Parts[i] = LeadingNumber(parts[i]);
		}
	}

	static int LeadingNumber(string part)
	{
		int value = 0;
		for (int i = 0; i < part.Length && char.IsDigit(part[i]); i++)
		{
			value = value * 10 + (part[i] - '0');
		}
		return value;
	}

	static int Compare(VersionNumber a, VersionNumber b)
	{
		int count = Math.Max(a.m_Parts.Length, b.m_Parts.Length);
		for (int i = 0; i < count; i++)
		{
			int partA = i < a.m_Parts.Length ? a.m_Parts[i] : 0;
			int partB = i < b.m_Parts.Length ? b.m_Parts[i] : 0;
			if (partA != partB)
			{
				return partA < partB ? -1 : 1;
			}
		}
		return 0;
	}

	public static bool operator ==(VersionNumber a, VersionNumber b)
	{
		if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
		{
			return ReferenceEquals(a, b);
		}
		return Compare(a, b) == 0;
	}

	public static bool operator !=(VersionNumber a, VersionNumber b)
	{
		return !(a == b);
	}

	public static bool operator <(VersionNumber a, VersionNumber b)
	{
		return Compare(a, b) < 0;
	}

	public static bool operator >(VersionNumber a, VersionNumber b)
	{
		return Compare(a, b) > 0;
	}

	public override bool Equals(object obj)
	{
		return this == (obj as VersionNumber);
	}

	public override int GetHashCode()
	{
		// Trailing zero parts are left out, so versions that compare equal hash alike.
		int count = m_Parts.Length;
		while (count > 0 && m_Parts[count - 1] == 0)
		{
			count--;
		}
		int hash = 17;
		for (int i = 0; i < count; i++)
		{
			hash = hash * 31 + m_Parts[i];
		}
		return hash;
	}

	public override string ToString()
	{
		return m_Text;
	}
}
