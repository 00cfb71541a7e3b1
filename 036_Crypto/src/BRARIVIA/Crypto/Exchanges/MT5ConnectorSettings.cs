/*
 * Holds the settings for an MT5 connector, a connection type and an endpoint, and copies both onto
 * the connector when settings are applied. It also provides a settings action that copies two
 * files from the folder of the running assembly into a bin/MetaTrader5 subfolder of each
 * subdirectory under an application-data root. A copy failure in one directory is logged and
 * recorded, and the loop goes on to the next directory. A failure outside the loop is logged
 * without naming a directory. The action builds a message for either case and returns true only
 * when no exception was caught.
 */
namespace BRARIVIA.Crypto.Exchanges
{
    using OBVENO.DataFeedsCore;
    
    using Ecng.Common;
    
    using BRARIVIA.Attributes;
    using BRARIVIA.Core;
    
    using StockSharp.Messages;
    
    using System;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.IO;
    using System.Net;
    using System.Text;
    
    using Utils.Common.Logging;
    using Utils.Common.Network;
    
    /// <summary>
    /// MT5 (Forex) connector.
    /// </summary>
    [DisplayName("MT5")]
    [Category("US and EU markets,Russian market")]
    [HelpLink("https://support.tradingplatform.example/knowledge-bases/2/articles/28489-podklyuchenie-k-metatrader-5")]
    public class MT5ConnectorSettings : BaseConnectorSettings<MT5Connector>, IConnectorSettingsAction
    {
        private MT5ConnectionTypes _connectionType;

        private EndPoint _endPoint;

        /// <summary>
        /// Initializes a new instance of the <see cref="MT5ConnectorSettings"/> class.
        /// </summary>
        public MT5ConnectorSettings()
        {
            // The default endpoint comes from Strings.Localhost through ToEndPoint, so EndPoint is
            // set before any user input.
            EndPoint = Strings.Localhost.ToEndPoint();
        }

        /// <summary>
        /// Gets what features of MarketDataFeed this connector supports.
        /// </summary>
        public override ConnectorFeatures Features => ConnectorFeatures.Level1 | ConnectorFeatures.MarketDepth | ConnectorFeatures.Tick;

        [Display(Name = "Connection type", GroupName = "Common", Order = 5)]
        public MT5ConnectionTypes ConnectionType
        {
            get => _connectionType;
            set
            {
                _connectionType = value;
                // Setting the connection type also overwrites Name with the enum member's text:
                // choosing BCS sets Name to "BCS", and any Name set earlier is lost.
                Name = value.ToString();
            }
        }

        [Display(Name = "MT5 address", GroupName = "Common", Order = 10)]
        [Required(ErrorMessage = "Not specified.")]
        public EndPoint EndPoint
        {
            get => _endPoint;
            set => _endPoint = value;
        }

        /// <summary>
        /// To apply parameters.
        /// </summary>
        /// <param name="connector">Connect to <see cref="MT5Connector"/>.</param>
        protected override void OnApplySettings(MT5Connector connector)
        {
            // Only these two values are pushed onto the connector here.
            connector.ConnectionType = ConnectionType;
            connector.EndPoint = EndPoint;
        }

        string IConnectorSettingsAction.Title => LocalizedStrings.IsAssemblyWasInstalled;

        /// <inheritdoc />
        bool IConnectorSettingsAction.Do(out string error)
        {
            // Either catch below sets this flag, and it decides both the final message and the
            // return value.
            var hasErrors = false;

            // Gets one line for each exchange directory whose copy failed.
            var errorDirectories = new StringBuilder();

            try
            {
                var directoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), LocalizedStrings.OBVENO, LocalizedStrings.DataFeeds);

                var directoryExists = Directory.Exists(directoryPath);

                LoggerHelper.LogInfo(nameof(MT5ConnectorSettings), LocalizedStrings.ObvenoMarketDataPathIsNotFound, directoryPath, directoryExists);

                // When the root is missing, the method returns false with ObvenoIsNotFound and
                // skips the summary at the end.
                if (!directoryExists)
                {
                    error = LocalizedStrings.ObvenoIsNotFound;
                    return false;
                }

                var exchangeDirectories = Directory.GetDirectories(directoryPath);

                // The source files are taken from the folder that holds this assembly.
                var curDyllPath = Path.GetDirectoryName(GetType().Assembly.Location);

                var curIntegrationFileDllPath = Path.Combine(curDyllPath, LocalizedStrings.Integration);
                var curManagedDllPath = Path.Combine(curDyllPath, LocalizedStrings.dll);

                foreach (var exchangeDir in exchangeDirectories)
                {
                    // Each directory gets its own try, so a failure in one does not stop the
                    // others from being updated.
                    try
                    {
                        // Subdirectories without bin/MetaTrader5 are skipped and count as neither
                        // a success nor an error.
                        if (!Directory.Exists(Path.Combine(exchangeDir, LocalizedStrings.bin, LocalizedStrings.MetaTrader5)))
                        {
                            continue;
                        }

                        var integrationFileDllPath = Path.Combine(exchangeDir, LocalizedStrings.bin, LocalizedStrings.MetaTrader5, LocalizedStrings.Integration);
                        var managedDllPath = Path.Combine(exchangeDir, LocalizedStrings.bin, LocalizedStrings.MetaTrader5, LocalizedStrings.dll);

                        // With overwrite set to true, existing files are replaced, and a failed
                        // copy drops into the catch below.
                        File.Copy(curIntegrationFileDllPath, integrationFileDllPath, true);
                        File.Copy(curManagedDllPath, managedDllPath, true);
                    }
                    catch (Exception ex)
                    {
                        LoggerHelper.LogError(nameof(MT5ConnectorSettings), LocalizedStrings.UpdatingTheExchange + exchangeDir + LocalizedStrings.TheError, ex, true);

                        errorDirectories.AppendLine(exchangeDir);
                        hasErrors = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // This catches failures outside the per-directory try, such as listing the
                // subdirectories. No directory is recorded, so the message falls through to the
                // generic branch.
                LoggerHelper.LogError(nameof(MT5ConnectorSettings), LocalizedStrings.DataFeedsUpdateError, ex, true);

                hasErrors = true;
            }

            if (hasErrors)
            {
                error = LocalizedStrings.HaventErrors;
                var curErrorDirectories = errorDirectories.ToString();

                // A non-empty list means at least one directory failed. For example, if two
                // directories failed, the message names both on separate lines and ends with
                // CheckExchangeAndDotnetDirectory.
                if (!curErrorDirectories.IsEmptyOrWhiteSpace())
                {
                    error += $"{LocalizedStrings.TheFollowingDirectories}{Environment.NewLine}{curErrorDirectories}{Environment.NewLine}" + LocalizedStrings.CheckExchangeAndDotnetDirectory;
                }
                else
                {
                    error += LocalizedStrings.AnErrorOccurredWhileUpdatingTheData;
                }
            }
            else
            {
                error = LocalizedStrings.DataFeedsAreUpdated;
            }

            // With no matching subdirectories, nothing is copied, and the method still returns
            // true with DataFeedsAreUpdated.
            return !hasErrors;
        }
    }
}
