using System.Collections.Generic;
using ChartPanels;

/// <summary>
/// The recommended templates of one window kind (ChartTemplateProvider), as the template pickers list them.
/// </summary>
internal interface IItemExpander
{
    IEnumerable<FeedItemInfo> ExpandItems(WindowKind kind);
}
