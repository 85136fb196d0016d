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
    /// The hash is computed lazily on first use. A computed hash of 0 is not cached, so it is
    /// computed again on every call.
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
    /// Tries a direct registry read first, then RegistryReader with the same key and value names.
    /// If both give nothing, a fixed fallback string is used.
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
    /// Any failure falls back to a fixed identifier, so a hash and an encoded id are always
    /// produced.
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
