// Stand-in for Unity's "__Internal" plugin library: resolves it to the localStorage stand-in that
// the build compiles from localstorage.c.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal static class InternalPlugins
{
    [ModuleInitializer]
    internal static void Resolve()
    {
        NativeLibrary.SetDllImportResolver(typeof(InternalPlugins).Assembly, (name, assembly, path) =>
            name == "__Internal" ? NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, "liblocalstorage.so")) : IntPtr.Zero);
    }
}
