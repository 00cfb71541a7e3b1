/*
 * Fluent builder for a custom message box. Explicit-interface setters store the caption, message,
 * icon, commands and URL-scheme handlers and return the same instance. The public parameterless
 * methods read those values back. Button presets and AddCommand both append to one command list,
 * so call order decides button order.
 */
using DevExpress.Mvvm;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Localization;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace BRARIVIA.Docking.ViewModels
{
    internal sealed class CustomMessageBoxConfig : ICustomMessageBoxConfig
    {
        private string _caption;
        private string _message;
        private ImageSource _svgIcon;
        private readonly IList<UICommand> _commands;
        /// <summary>
        /// Handlers are keyed by URL scheme, and a scheme maps to one handler at a time.
        /// </summary>
        private readonly Dictionary<string, Action<Uri>> _urlHandlers = new Dictionary<string, Action<Uri>>();

        public CustomMessageBoxConfig()
        {
            _commands = new List<UICommand>();
        }

        public string Caption()
        {
            return _caption;
        }

        public string Message()
        {
            return _message;
        }

        public ImageSource Icon()
        {
            return _svgIcon;
        }

        public IEnumerable<UICommand> Commands()
        {
            // This returns the live list itself, so commands added after this call are visible
            // through the returned sequence.
            return _commands;
        }

        public IDictionary<string, Action<Uri>> UrlHandlers()
        {
            return _urlHandlers;
        }

        ICustomMessageBoxConfig ICustomMessageBoxConfig.Caption(string caption)
        {
            _caption = caption;
            return this;
        }

        ICustomMessageBoxConfig ICustomMessageBoxConfig.Message(string message)
        {
            _message = message;
            return this;
        }

        ICustomMessageBoxConfig ICustomMessageBoxConfig.Icon(ImageSource svgImage)
        {
            _svgIcon = svgImage;
            return this;
        }

        ICustomMessageBoxConfig ICustomMessageBoxConfig.Icon(MessageBoxImage svgImage)
        {
            _svgIcon = svgImage.ToSvgImageSource();
            return this;
        }

        ICustomMessageBoxConfig ICustomMessageBoxConfig.AddCommand(UICommand cmd)
        {
            _commands.Add(cmd);
            return this;
        }

        /// <summary>
        /// This method appends rather than replaces: calling it twice, or after AddCommand, keeps
        /// every earlier command.
        /// </summary>
        ICustomMessageBoxConfig ICustomMessageBoxConfig.Buttons(MessageBoxButton svgImage)
        {
            switch (svgImage)
            {
                case MessageBoxButton.OK:
                    // The two flags are isDefault and isCancel. A lone OK button is both default
                    // and cancel.
                    _commands.Add(new UICommand(MessageBoxResult.OK, Strings.OKButton, null, true, true, null));
                    break;
                case MessageBoxButton.OKCancel:
                    _commands.Add(new UICommand(MessageBoxResult.OK, Strings.OKButton, null, true, false, null));
                    _commands.Add(new UICommand(MessageBoxResult.Cancel, Strings.CancelButton, null, false, true, null));
                    break;
                case MessageBoxButton.YesNo:
                    _commands.Add(new UICommand(MessageBoxResult.Yes, Strings.YesButton, null, true, false, null));
                    _commands.Add(new UICommand(MessageBoxResult.No, Strings.NoButton, null, false, true, null));
                    break;
                // In every preset, the first button is the default and the last is the cancel. No
                // in YesNoCancel is neither.
                case MessageBoxButton.YesNoCancel:
                    _commands.Add(new UICommand(MessageBoxResult.Yes, Strings.YesButton, null, true, false, null));
                    _commands.Add(new UICommand(MessageBoxResult.No, Strings.NoButton, null, false, false, null));
                    _commands.Add(new UICommand(MessageBoxResult.Cancel, Strings.CancelButton, null, false, true, null));
                    break;
                default:
                    // An undefined enum value, such as a cast integer, throws here before any
                    // command is added.
                    throw new ArgumentOutOfRangeException(nameof(svgImage), svgImage, null);
            }

            return this;
        }

        ICustomMessageBoxConfig ICustomMessageBoxConfig.RegisterUrlSchema(string schema, Action<Uri> handler)
        {
            if (schema == null)
                throw new ArgumentNullException(nameof(schema));
            if (handler == null)
                throw new ArgumentNullException(nameof(handler));
            // Both arguments are checked before storing. Registering an existing scheme again
            // replaces its handler instead of throwing.
            _urlHandlers[schema] = handler;

            return this;
        }
    }
}
