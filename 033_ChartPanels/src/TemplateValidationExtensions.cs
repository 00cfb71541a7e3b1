/*
 * Validates strategy template names and runs the dialog that asks the user for one.
 * PromptNewTemplate passes ValidateTemplateName to the text input as its validator and only
 * creates a template in the store when the dialog returns OK.
 */
#nullable disable
using OBVENO.Strategies.ATM;
using DevExpress.Mvvm;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Platform.Settings.Strategies;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Utils.Common;

internal static class TemplateValidationExtensions
{
    public static ValidationResult ValidateTemplateName(this ITemplateStore templateStore, string name)
    {
        if (name.IsNullOrWhiteSpace()) return new ValidationResult(false, BRARIVIA.Localization.Strings.NameIsRequiredError);
        // The comparison uses string ==, so it is exact and case-sensitive: "Alpha" and "alpha"
        // can both exist.
        if (templateStore.Templates.Any(d => d.Name == name)) return new ValidationResult(false, BRARIVIA.Localization.Strings.NameAlreadyExistsError);
        return ValidationResult.ValidResult;
    }

    public static DialogResult<StrategyTemplateSettings> PromptNewTemplate(this IDialogService dialogService, ITemplateStore templateStore, IATMStrategy selectedTemplate, object owner)
    {
        var response = dialogService.InputText(owner, inputTextConfig =>
        {
            inputTextConfig.Title(BRARIVIA.Localization.Strings.TemplateNameDialogTitle);
            inputTextConfig.MaxLength = 255;
            inputTextConfig.Watermark = BRARIVIA.Localization.Strings.TemplateNameDialogWatermark;
            inputTextConfig.OnValidateText(text => templateStore.ValidateTemplateName(text));
            inputTextConfig.VerticalContentAlignment = VerticalAlignment.Stretch;
            inputTextConfig.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            inputTextConfig.VerticalAlignment = VerticalAlignment.Stretch;
            inputTextConfig.HorizontalAlignment = HorizontalAlignment.Stretch;
            inputTextConfig.Width = 300;
            inputTextConfig.Height = 20;
        });

        // A cancelled dialog returns a DialogResult with no properties set, and no template is
        // created.
        if (response.IsOk == false) return new DialogResult<StrategyTemplateSettings>();
        // The new template is built from the entered name and the currently selected strategy,
        // then returned with IsOk set.
        var template = templateStore.CreateTemplate(response.Text, selectedTemplate);
        return new DialogResult<StrategyTemplateSettings>() { IsOk = true, Result = template };
    }
}
