/*
 * Extension methods on IAmplitudeService that each send one fixed event name, with an optional
 * payload, and return the resulting task. Most of them go through DoSend, which checks the service
 * for null and passes the task from SendAsync through ObserveException. The two first-template
 * methods instead check for null and then run the send inside Task.Run, so SendAsync is invoked on
 * a thread-pool thread. No state is shared and no call order is required. Payloads are null, an
 * object from the caller, or an anonymous object built inline.
 */
using System;
using System.Threading.Tasks;
using Utils.Common;

namespace BRARIVIA.SystemStatistics.Amplitude
{
    /// <summary>
    /// Every event name is a literal string passed unchanged, so editing a string changes which
    /// event the service receives.
    /// </summary>
    public static class AmplitudeExtensions
    {
        /// <summary>
        /// Common send path; the payload is not checked and may be null.
        /// </summary>
        private static Task DoSend(
            IAmplitudeService service,
            string eventType,
            object parameters)
        {
            // The check runs before any task exists, so a null service throws at the call site
            // instead of faulting the returned task.
            if (service is null)
                throw new ArgumentNullException(nameof(service));

            // If SendAsync throws before returning a task, that exception also reaches the caller
            // directly, because ObserveException is never reached.
            return service.SendAsync(eventType, parameters).ObserveException();
        }

        // 1
        public static Task LoadedObvenoAuthorization(this IAmplitudeService service)
        {
            return DoSend(service, "open - loaded_obveno_authorization", null);
        }

        // 2
        public static Task EnteredDataClickConnect(this IAmplitudeService service)
        {
            return DoSend(service, "onboarding - entered_data_ClickConnect", null);
        }

        // 3
        public static Task StartedProgram(this IAmplitudeService service)
        {
            return DoSend(service, "started_program", null);
        }

        // 4
        public static Task UpgradePlatformClicked(this IAmplitudeService service)
        {
            return DoSend(service, "native_connect_upgrade_platform_clicked", null);
        }

        // 5
        public static Task CreatedFirstTemplatesCryptoAsync(this IAmplitudeService service)
        {
            // The null check is kept outside Task.Run so that a null service still throws
            // synchronously, as it does in DoSend.
            if (service is null)
                throw new ArgumentNullException(nameof(service));
            
            // Unlike DoSend, a synchronous throw from SendAsync here faults the returned task
            // instead of reaching the caller, and the caller's own thread does none of SendAsync's
            // work.
            return Task.Run(async () =>
            {
                await service.SendAsync("created_first_template_crypto", null).ObserveException();
            });
        }

        // 6
        public static Task CreatedFirstTemplatesTradingAsync(this IAmplitudeService service)
        {
            if (service is null)
                throw new ArgumentNullException(nameof(service));
            
            // Same Task.Run pattern as the crypto variant; only the event name differs.
            return Task.Run(async () =>
            {
                await service.SendAsync("created_first_template_trading", null).ObserveException();
            });
        }

        // 7
        public static Task CreateFirstOrder(this IAmplitudeService service, bool isCrypto, OrderOptions options)
        {
            // Only the event name depends on the flag; for example, isCrypto true sends
            // "created_first_order_crypto", and false sends "created_first_order_trading", both
            // with the same options payload.
            return isCrypto
                ? DoSend(service, "created_first_order_crypto", options)
                : DoSend(service, "created_first_order_trading", options);
        }

        // 8
        public static Task ClickedConnectPlatform(this IAmplitudeService service)
        {
            return DoSend(service, "native_connect_ClickConnect", null);
        }

        // 9
        public static Task СlickedAddConnection(this IAmplitudeService service)
        {
            return DoSend(service, "native_connect_add_ClickConnect", null);
        }

        // 10
        public static Task СlickedChooseConnector(this IAmplitudeService service, object results)
        {
            // The caller's object is forwarded as the payload without inspection; the same holds
            // for the other methods that take results or typed data.
            return DoSend(service, "native_connect_choose_connector", results);
        }

        // 11
        public static Task AccountAppearedOnList(this IAmplitudeService service, object results)
        {
            return DoSend(service, "native_connect_account_appeared_on_list", results);
        }

        // 12
        public static Task СlickedConnectConnector(this IAmplitudeService service, object results)
        {
            return DoSend(service, "native_connect_ClickConnect_connector", results);
        }

        // 13
        public static Task ExchangeConnected(this IAmplitudeService service, object results)
        {
            return DoSend(service, "native_connect_exchange_connected", results);
        }

        // 14
        public static Task OpenedFirstChart(this IAmplitudeService service, object results)
        {
            return DoSend(service, "native_connect_opened_first_chart", results);
        }

        // 15
        public static Task StartedWizard(this IAmplitudeService service)
        {
            return DoSend(service, "native_connect_started_wizard", null);
        }

        // 16
        public static Task SentDataMarket(this IAmplitudeService service, object results)
        {
            return DoSend(service, "opened_window_sent_data_market", results);
        }

        // 17
        public static Task SentDataAnalysis(this IAmplitudeService service, object results)
        {
            return DoSend(service, "opened_window_sent_data_analysis", results);
        }

        // 18
        public static Task SentDataReferral(this IAmplitudeService service, object results)
        {
            return DoSend(service, "opened_window_sent_data_referral", results);
        }

        // 19
        public static Task SentDataManyYears(this IAmplitudeService service, object results)
        {
            return DoSend(service, "opened_window_sent_data_manyyears", results);
        }

        // 20
        public static Task OpenedSupplierSelectionWindow(this IAmplitudeService service, object results)
        {
            return DoSend(service, "opened_window_opened_supplier_selection_window", results);
        }

        // 21
        public static Task OpenedWindowConnect(this IAmplitudeService service)
        {
            return DoSend(service, "opened_window_connect", null);
        }

        // 22
        public static Task ClickedSkipWizard(this IAmplitudeService service)
        {
            return DoSend(service, "native_connect_ClickSkipWizard", null);
        }

        // 23
        public static Task AppOpenedTariffsAll(this IAmplitudeService service)
        {
            return DoSend(service, "open - tariffs_all", null);
        }

        // 24
        public static Task ShowPush(this IAmplitudeService service)
        {
            return DoSend(service, "show_push_12", null);
        }

        // 25
        public static Task ClickedPush(this IAmplitudeService service, string name)
        {
            // The timestamp is local time taken when this object is built, before the send starts,
            // not when the service handles it; name is passed as given, including null.
            return DoSend(service, "click_push_12", new
            {
                Time = DateTime.Now,
                Name = name
            });
        }

        // 26
        public static Task OpenedEducation(this IAmplitudeService service)
        {
            return DoSend(service, "opened_education", null);
        }

        // 27
        public static Task OpenedEducationStory(this IAmplitudeService service, EducationStoryData data)
        {
            return DoSend(service, "opened_education_story", data);
        }

        // 28
        public static Task OpenedQuickStart(this IAmplitudeService service, bool isManual)
        {
            // The payload property is named ManualOpening, not isManual, so code reading this
            // event must use that name.
            return DoSend(service, "opened_quick_start", new
            {
                ManualOpening = isManual
            });
        }

        // 29
        public static Task ReplayButtonClicked(this IAmplitudeService service, bool isOpen)
        {
            // The payload wraps the flag under the name IsOpen.
            return DoSend(service, "replay_button_clicked", new
            {
                IsOpen = isOpen
            });
        }

        // 30
        public static Task ReplayActivated(this IAmplitudeService service, bool isActivated)
        {
            // The payload wraps the flag under the name IsActivated.
            return DoSend(service, "replay_activated", new
            {
                IsActivated = isActivated
            });
        }

        // 31
        public static Task ReplaySetMarketDataType(this IAmplitudeService service, string type)
        {
            // The type string is sent unchanged, without validation or normalisation.
            return DoSend(service, "replay_setmarketdatatype", new
            {
                Type = type
            });
        }

        // 32
        public static Task ReplayStartClicked(this IAmplitudeService service, ReplayStartClickedData data)
        {
            // The typed data object becomes the payload unchanged.
            return DoSend(service, "replay_start_clicked", data);
        }

        // 33
        public static Task ReplayClosedModule(this IAmplitudeService service, string moduleName, string instrument)
        {
            // The two values are merged into a single field; for example, "Chart" and "ES" give
            // "Chart ES". A null instrument concatenates as empty, which gives "Chart " with a
            // trailing space.
            return DoSend(service, "replay_closed_module", new
            {
                Module = moduleName + " " + instrument
            });
        }

        // 34
        public static Task NoTradingAccount(this IAmplitudeService service, string marketType)
        {
            // marketType is sent unchanged; a null value still produces the event, with a null
            // MarketType.
            return DoSend(service, "no_trading_account", new
            {
                MarketType = marketType
            });
        }
    }
}
