/*
 * Stores the colours and font size for a limit tape view, including a colour for new levels, and
 * saves them as serialized text under the type name with the .simp extension. The caption
 * constructor reads that text and applies it, and an empty file or any error leaves the field
 * defaults. SetSettings copies most values through setters, which raises change notifications.
 * ResetDefault replaces the values with those of a fresh instance.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Windows.Media;
using BRARIVIA.Localization;
using Utils.Common.Logging;
using Utils.Common.Serialization;

namespace SyveFen
{
    public class TapeLimitSettings : Settings
    {
        public string LayoutName = nameof(Strings.Untitle);
        private Color buyColor = Colors.Lime;
        private Color sellColor = Colors.Red;
        private Color backGroundColor = Colors.Black;
        private Color betweenColor = Colors.Gray;
        private Color _newLevelColor = Colors.CornflowerBlue;
        private double fontSize = 12;
        /// <summary>
        /// The caption argument is not used; Caption becomes the type name.
        /// </summary>
        public TapeLimitSettings(string caption)
        {
            Caption = nameof(TapeLimitSettings);
            SetStartingState();
        }

        public TapeLimitSettings()
        {
        }

        /// <summary>
        /// BetweenColor is written to its field directly, so unlike the other values it raises no
        /// notification.
        /// </summary>
        public void SetSettings(TapeLimitSettings settings)
        {
            LayoutName = settings.LayoutName;
            BackGround = settings.BackGround;
            BuyColor = settings.BuyColor;
            SellColor = settings.SellColor;
            FontSize = settings.FontSize;
            betweenColor = settings.BetweenColor;
            NewlevelColor = settings.NewlevelColor;
        }

        private void SetStartingState()
        {
            string settings = default;
            try
            {
                var loaded = FileHelper.ReadTextFile(nameof(TapeLimitSettings), ".simp");
                settings = loaded;
                // Empty text means nothing was saved, so the defaults are kept and no
                // deserialization is tried.
                if (settings == string.Empty)
                {
                    return;
                }

                var defaultSettings = settings.Deserialize<TapeLimitSettings>();
                var settingsToLoad = defaultSettings;
                SetSettings(settingsToLoad);
            }
            catch (Exception e)
            {
                this.LogDebug(e.Message);
            }
        }

        /// <summary>
        /// The literal name matches nameof(TapeLimitSettings), so SetStartingState reads back what
        /// this writes.
        /// </summary>
        public override void SetAsDefault()
        {
            string levelJson = default;
            try
            {
                var settings = this.Serialize();
                levelJson = settings;
                FileHelper.WriteTextToFile("TapeLimitSettings", ".simp", levelJson);
            }
            catch (Exception e)
            {
                this.LogDebug(e.Message);
            }
        }

        /// <summary>
        /// Reads the STapeSettings text and discards it before applying defaults. If that read
        /// throws, the exception is logged and no values change.
        /// </summary>
        public override void ResetDefault()
        {
            TapeLimitSettings settings = default;
            try
            {
                FileHelper.ReadTextFile("STapeSettings", ".simp");
                var defaultSettings = new TapeLimitSettings();
                settings = defaultSettings;
                SetSettings(settings);
            }
            catch (Exception e)
            {
                this.LogDebug(e.Message);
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
                // Notifies with the TapeCSettings.Bgcolor name rather than BackGround, as the buy,
                // sell and font setters do with their own TapeCSettings names.
                OnChangeProperty(nameof(TapeCSettings.Bgcolor));
            }
        }


        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.NewlevelColor), GroupName = "CategoryMain")]
        public Color NewlevelColor
        {
            get
            {
                return _newLevelColor;
            }
            set
            {
                _newLevelColor = value;
                // Unlike the other setters, this one notifies with its own property name.
                OnChangeProperty(nameof(TapeLimitSettings.NewlevelColor));
            }
        }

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

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.FontSize), GroupName = "CategoryMain")]
        public double FontSize
        {
            get
            {
                return fontSize;
            }
            // Zero, negative and NaN sizes are ignored and raise no notification.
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
