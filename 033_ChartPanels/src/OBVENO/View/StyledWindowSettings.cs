/*
 * Data contract record of a window's saved state: its type name, position, size, window state,
 * topmost flag and placement, plus a settings payload kept as a string with another string naming
 * its type.
 */
namespace OBVENO.View;

using System.Runtime.Serialization;
using System.Windows;

[DataContract]
public sealed class StyledWindowSettings
{
  [DataMember]
  public string WindowType { get; set; }
  [DataMember]
  public double Top { get; set; }
  [DataMember]
  public double Left { get; set; }
  [DataMember]
  public double Height { get; set; }
  [DataMember]
  public double Width { get; set; }
  [DataMember]
  public WindowState WindowState { get; set; }
  [DataMember]
  public bool Topmost { get; set; }
  [DataMember]
  public string SettingsType { get; set; }
  [DataMember]
  public string Settings { get; set; }
  [DataMember]
  public WindowPlacementPosition WindowPosition { get; set; }
}
