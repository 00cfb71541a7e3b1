/*
 * Holds the colours and font size for a tape view and saves them as serialized text under the type
 * name with the .simp extension. The caption constructor loads any saved copy over the field
 * defaults. The parameterless constructor keeps the defaults, which deserialization and
 * ResetDefault rely on. SetSettings copies values through the property setters, so each copy
 * raises a change notification, and SetAsDefault writes the current values back.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Windows.Media;
using BRARIVIA.Localization;
using Utils.Common.Logging;
using Utils.Common.Serialization;

namespace SyveFen
{
    public class STapeSettings : Settings
    {
        public string LayoutName = nameof(Strings.Untitle);
        private Color buyColor = Colors.Lime;
        private Color sellColor = Colors.Red;
        private Color betweenColor = Colors.Gray;
        private Color backGroundColor = Colors.Black;
        private double fontSize = 12;

        /// <summary>
        /// The caption argument is not used; Caption is set to the type name.
        /// </summary>
        public STapeSettings(string caption)
        {
            Caption = nameof(STapeSettings);
            SetStartingState();
        }

        public STapeSettings()
        {
        }
        /// <summary>
        /// Because the copy goes through the setters, a FontSize of zero or less in the source is
        /// dropped and the current size is kept.
        /// </summary>
        public void SetSettings(STapeSettings settings)
        {
            LayoutName = settings.LayoutName;
            BackGround = settings.BackGround;
            BuyColor = settings.BuyColor;
            SellColor = settings.SellColor;
            BetweenColor = settings.BetweenColor;
            FontSize = settings.FontSize;
        }

        /// <summary>
        /// Any read or deserialization error is only logged at debug level, so the instance keeps
        /// its field defaults.
        /// </summary>
        private void SetStartingState()
        {
            STapeSettings settings = default;
            try
            {
                var loaded =
                    FileHelper.ReadTextFile(nameof(STapeSettings), ".simp").Deserialize<STapeSettings>();
                settings = loaded;
                SetSettings(settings);
            }
            catch (Exception e)
            {
                this.LogDebug(e.Message);
            }
        }

        /// <summary>
        /// Serializes this instance and overwrites the saved text; failures are logged, not thrown.
        /// </summary>
        public override void SetAsDefault()
        {
            string settingsJson = default;
            try
            {
                var jsonSettings = this.Serialize();
                settingsJson = jsonSettings;
                FileHelper.WriteTextToFile(nameof(STapeSettings), ".simp", settingsJson);
            }
            catch (Exception e)
            {
                this.LogDebug(e.Message);
            }
        }

        /// <summary>
        /// The file is read and its content discarded; the values applied come from a fresh
        /// instance. They are applied before the read, so a failed read is only logged.
        /// </summary>
        public override void ResetDefault()
        {
            STapeSettings settings = default;
            try
            {
                var defaultSettings = new STapeSettings();
                settings = defaultSettings;
                SetSettings(settings);
                var loaded =
                    FileHelper.ReadTextFile("STapeSettings", ".simp").Deserialize<STapeSettings>();
            }
            catch (Exception e)
            {
                this.LogDebug(e.Message);
            }
        }

        /// <summary>
        /// Listeners receive the name of TapeCSettings.Bgcolor rather than BackGround; the buy,
        /// sell and font setters below follow the same pattern with other TapeCSettings names.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.BackGround), GroupName = "CategoryMain")]
        public Color BackGround
        {
            get
            {
                return backGroundColor;
            }
            set
            {
                backGroundColor = value;
                OnChangeProperty(nameof(TapeCSettings.Bgcolor));
            }
        }

        /// <summary>
        /// Цвет покупок
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.BuyColor), GroupName = "CategoryMain")]
        public Color BuyColor
        {
            get
            {
                return buyColor;
            }
            set
            {
                buyColor = value;
                OnChangeProperty(nameof(TapeCSettings.LowQuairColor));
            }
        }

        /// <summary>
        /// Цвет продаж
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.SellColor), GroupName = "CategoryMain")]
        public Color SellColor
        {
            get
            {
                return sellColor;
            }
            set
            {
                sellColor = value;
                OnChangeProperty(nameof(TapeCSettings.UpQuairColor));
            }
        }

        /// <summary>
        /// Цвет между сделками
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Betweencolor), GroupName = "CategoryMain")]
        public Color BetweenColor
        {
            get
            {
                return betweenColor;
            }
            set
            {
                betweenColor = value;
                // Notifies with a literal name that differs in case from the property name.
                OnChangeProperty("Betweencolor");
            }
        }

        /// <summary>
        /// Размер шрифта
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.FontSize), GroupName = "CategoryMain")]
        public double FontSize
        {
            get
            {
                return fontSize;
            }
            // Only positive sizes are stored. Zero, negatives and NaN fail the test and are
            // dropped without a notification, so setting 0 after 12 leaves 12.
            set
            {
                if (value > 0)
                {
                    fontSize = value;
                    OnChangeProperty(nameof(TapeCSettings.Fontsize));
                }
            }
        }
    }
}
