/*
 * Derives a machine identifier from a text value under a fixed HKLM registry key, together with
 * its 64-bit hash and that hash written as grouped hex. The three values live in static fields
 * that Initialize fills together on first use of any getter. The hash and hex getters run
 * Initialize again whenever the hash is 0. If neither registry view yields the value, a fallback
 * text from StringTable is hashed instead.
 */
using System.Security.Permissions;
using System.Security.AccessControl;
using Microsoft.Win32;

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class MachineIdentity
{
    private static ulong machineHash = 0;
    private static string rawIdentifier = string.Empty;
    private static string encodedIdentifier = string.Empty;

    public MachineIdentity()
    {
    }

    /// <summary>
    /// GetMachineHash and GetEncodedIdentifier test the hash, while GetRawIdentifier tests the
    /// text; all three call the same Initialize, which fills every field.
    /// </summary>
    public static ulong GetMachineHash()
    {
        if (machineHash == 0)
        {
            Initialize();
        }

        return machineHash;
    }

    public static string GetEncodedIdentifier()
    {
        if (machineHash == 0)
        {
            Initialize();
        }

        return encodedIdentifier;
    }

    public static string GetRawIdentifier()
    {
        if (string.IsNullOrEmpty(rawIdentifier))
        {
            Initialize();
        }

        return rawIdentifier;
    }

    /// <summary>
    /// Opens the key read-only through the default registry view. A missing key leaves key null, so
    /// GetValue throws, and that failure, like any other, is caught and returned as null.
    /// </summary>
    private static object ReadRegistryValue()
    {
        try
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(StringTable.Get(-142442279), RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey))
            {
                return key.GetValue(StringTable.Get(-142442333));
            }
        }
        catch
        {
            return (null);
        }
    }

    /// <summary>
    /// Falls back from the default view to the 64-bit view through RegistryReader, then to a fixed
    /// StringTable text when both return nothing. A non-string registry value is turned into text
    /// with ToString.
    /// </summary>
    private static string ReadIdentifier()
    {
        object value = ReadRegistryValue();

        if (value == null)
        {
            string text = RegistryReader.ReadValue(StringTable.Get(-142442279), StringTable.Get(-142442333));

            if (!string.IsNullOrEmpty(text))
            {
                return (text);
            }

            return StringTable.Get(-142442351);
        }

        return (value.ToString());
    }

    /// <summary>
    /// The order matters: the hash is computed from rawIdentifier, and the encoded form from the
    /// hash. If reading still throws, a second StringTable text takes the place of the identifier.
    /// </summary>
    private static void Initialize()
    {
        try
        {
            rawIdentifier = ReadIdentifier();
        }
        catch
        {
            rawIdentifier = StringTable.Get(-142442368);
        }

        machineHash = HashCalculator.ComputeHash(rawIdentifier);
        encodedIdentifier = IdFormatter.Format(machineHash, true);
    }
}

[System.Runtime.InteropServices.ComVisible(false)]
public static class RegistryReader
{
    /// <summary>
    /// Reads a text value under HKLM through the 64-bit view; null when the key or value is missing
    /// or the registry cannot be read.
    /// </summary>
    public static string ReadValue(string keyPath, string valueName)
    {
        try
        {
            using (RegistryKey root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            using (RegistryKey key = root.OpenSubKey(keyPath))
            {
                return key == null ? null : key.GetValue(valueName) as string;
            }
        }
        catch
        {
            return null;
        }
    }
}

[System.Runtime.InteropServices.ComVisible(false)]
public static class HashCalculator
{
    /// <summary>
    /// 64-bit FNV-1a hash of the UTF-8 bytes of the text.
    /// </summary>
    public static ulong ComputeHash(string text)
    {
        ulong hash = 14695981039346656037UL;
        foreach (byte b in System.Text.Encoding.UTF8.GetBytes(text ?? string.Empty))
        {
            hash ^= b;
            hash *= 1099511628211UL;
        }
        return hash;
    }
}

[System.Runtime.InteropServices.ComVisible(false)]
public static class IdFormatter
{
    /// <summary>
    /// Sixteen upper-case hex digits, in groups of four joined by '-' when grouped.
    /// </summary>
    public static string Format(ulong hash, bool grouped)
    {
        string text = hash.ToString("X16", System.Globalization.CultureInfo.InvariantCulture);
        if (!grouped)
        {
            return text;
        }
        return text.Substring(0, 4) + "-" + text.Substring(4, 4) + "-" + text.Substring(8, 4) + "-" + text.Substring(12, 4);
    }
}
