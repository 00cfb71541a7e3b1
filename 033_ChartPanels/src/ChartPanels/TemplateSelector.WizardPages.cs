/*
 * Picks a DataTemplate for each wizard page object by its runtime type, returning one of ten
 * template properties that must be assigned before the selector is used.
 */
using System.Windows;
using System.Windows.Controls;

namespace ChartPanels
{
  sealed class TemplateSelector : DataTemplateSelector
  {
    /// <summary>
    /// Each property stays null until assigned, so a matched page whose template was never set gets
    /// null.
    /// </summary>
    public DataTemplate FirstTemplate { get; set; }
    public DataTemplate SecondTemplate { get; set; }
    public DataTemplate ThirdTemplate { get; set; }
    public DataTemplate FourthTemplate { get; set; }
    public DataTemplate FifthTemplate { get; set; }
    public DataTemplate SixthTemplate { get; set; }
    public DataTemplate SeventhTemplate { get; set; }
    public DataTemplate EighthTemplate { get; set; }
    public DataTemplate NinthTemplate { get; set; }
    public DataTemplate TenthTemplate { get; set; }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
      // Type patterns are tested top to bottom and the first match wins, so a class deriving from
      // an earlier case's type takes that earlier template.
      switch (item)
      {
        case MarketInterestStep _:
          return FirstTemplate;
        case InterviewStatisticsViewModel _:
          return SecondTemplate;
        case ReferralSourceStep _:
          return ThirdTemplate;
        case CompletionPage _:
          return FifthTemplate;
        case ForexSetupViewModel _:
          return SixthTemplate;
        case CryptoConnectorsStep _:
          return SeventhTemplate;
        case ConnectorSetupViewModel _:
          return EighthTemplate;
        case ConnectorSetupViewModel2 _:
          return NinthTemplate;
        case InstructionsViewModel _:
          return TenthTemplate;
        // TradingExperienceStep is tested last yet maps to FourthTemplate; property names don't
        // follow case order.
        case TradingExperienceStep _:
          return FourthTemplate;
        default:
          // Unmatched items, including null, go to the base selector, which returns null.
          return base.SelectTemplate(item, container);
      }
    }
  }
}
