/*
 * Supplies the host application's full and short names.
 */
namespace BRARIVIA.Docking;

public interface IDockingHostAppConfig
{
    string ApplicationName { get; }
    string ApplicationShortName { get; }
}
