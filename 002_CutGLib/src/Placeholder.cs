/*
 * An empty sealed class with only a public parameterless constructor.
 */
using System.Security;
using System.Security.Permissions;

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class Placeholder
{
    public Placeholder()
    {
    }
}
