/*
 * Where a profile takes its data: the current contract or the continuous contract.
 */
namespace BRARIVIA.Core.DataProvider.Requests;

using System.ComponentModel.DataAnnotations;
using BRARIVIA.Localization;

public enum ContinuousProfileSources
{
    /// <summary>
    /// Display names come from the localized Strings resources, looked up by property name.
    /// </summary>
    [Display(Name = nameof(Strings.CurrentContractProfileSource), ResourceType = typeof(Strings))]
    CurrentContract,
    [Display(Name = nameof(Strings.ContinuousContractProfileSource), ResourceType = typeof(Strings))]
    ContinuousContract
}
