using System.Reflection;

/// <summary>
/// The program module's caption: the name of the assembly the program runs from.
/// </summary>
internal static class ModuleInfo
{
	public static string Caption => (Assembly.GetEntryAssembly() ?? typeof(ModuleInfo).Assembly).GetName().Name;
}
