/*
 * Turns numeric terminal error codes and trade return codes into readable descriptions. A static
 * constructor copies a literal table of code, symbolic name and description triples into a
 * dictionary once, before the class is first used. TextForCode is the only way to read that
 * dictionary. A known code returns its stored description. Any other code returns generated text
 * that carries the number in decimal and hexadecimal, labelled "User" above 0xFFFF and "Unknown"
 * otherwise.
 */
using System;
using System.Collections.Generic;


namespace BRARIVIA.MT5
{
    /// <summary>
    /// Static and internal, so callers in this assembly use the single shared table through
    /// TextForCode and never create or fill an instance. Nothing here caches results or keeps
    /// per-call state, so the same code always yields the same text once the type has been
    /// initialized.
    /// </summary>
    internal static class Errors
    {
        /// <summary>
        /// Keyed by the numeric code. Item1 holds the symbolic constant name and Item2 holds the
        /// human-readable description. The field is private and is only written inside the static
        /// constructor, so after initialization every caller reads the same fixed contents.
        /// TextForCode looks entries up with TryGetValue and never adds or removes any. Because
        /// Dictionary keys must be unique, each code can appear only once in the source table.
        /// </summary>
        private static readonly Dictionary<int, System.Tuple<string, string>> _errs = new Dictionary<int, Tuple<string, string>>();
        /// <summary>
        /// The runtime runs this static constructor once, before the first access to any member of
        /// Errors, so TextForCode never sees a partly filled dictionary. If anything in here
        /// throws, the type fails to initialize and every later call into Errors throws
        /// TypeInitializationException. This happens with a repeated code passed to Dictionary.Add,
        /// or with a cast that fails because the table has slipped out of step.
        /// </summary>
        static Errors()
        {
            // The table is a flat object array read in groups of three: a boxed int code, then the
            // symbolic name, then the description. Keep every entry in exactly that order. If one
            // value is missing or an extra one is added, every later group shifts, and a string
            // lands where the loop casts to int, which fails the whole type. Codes need not be
            // sorted, since the dictionary does not depend on order, but each one must be
            // distinct. The codes are grouped here by range only to help readers.
            var rows = new object[]{
                0, "ERR_SUCCESS", "The operation completed successfully",
                4001, "ERR_INTERNAL_ERROR", "Unexpected internal error",
                4002, "ERR_WRONG_INTERNAL_PARAMETER", "Wrong parameter in the inner call of the client terminal function",
                4003, "ERR_INVALID_PARAMETER", "Wrong parameter when calling the system function",
                4004, "ERR_NOT_ENOUGH_MEMORY", "Not enough memory to perform the system function",
                4005, "ERR_STRUCT_WITHOBJECTS_ORCLASS", "The structure contains objects of strings and/or dynamic arrays and/or structure of such objects and/or classes",
                4006, "ERR_INVALID_ARRAY", "Array of a wrong type, wrong size, or a damaged object of a dynamic array",
                4007, "ERR_ARRAY_RESIZE_ERROR", "Not enough memory for the relocation of an array, or an attempt to change the size of a static array",
                4008, "ERR_STRING_RESIZE_ERROR", "Not enough memory for the relocation of string",
                4009, "ERR_NOTINITIALIZED_STRING", "Not initialized string",
                4010, "ERR_INVALID_DATETIME", "Invalid date and/or time",
                4011, "ERR_ARRAY_BAD_SIZE", "Requested array size exceeds 2 GB",
                4012, "ERR_INVALID_POINTER", "Wrong pointer",
                4013, "ERR_INVALID_POINTER_TYPE", "Wrong type of pointer",
                4014, "ERR_FUNCTION_NOT_ALLOWED", "Function is not allowed for call",
                4015, "ERR_RESOURCE_NAME_DUPLICATED", "The names of the dynamic and the static resource match",
                4016, "ERR_RESOURCE_NOT_FOUND", "Resource with this name has not been found in EX5",
                4017, "ERR_RESOURCE_UNSUPPOTED_TYPE", "Unsupported resource type or its size exceeds 16 Mb",
                4018, "ERR_RESOURCE_NAME_IS_TOO_LONG", "The resource name exceeds 63 characters",
                4019, "ERR_MATH_OVERFLOW", "Overflow occurred when calculating math function",
                4101, "ERR_CHART_WRONG_ID", "Wrong chart ID",
                4102, "ERR_CHART_NO_REPLY", "Chart does not respond",
                4103, "ERR_CHART_NOT_FOUND", "Chart not found",
                4104, "ERR_CHART_NO_EXPERT", "No Expert Advisor in the chart that could handle the event",
                4105, "ERR_CHART_CANNOT_OPEN", "Chart opening error",
                4106, "ERR_CHART_CANNOT_CHANGE", "Failed to change chart symbol and period",
                4107, "ERR_CHART_WRONG_PARAMETER", "Error value of the parameter for the function of working with charts",
                4108, "ERR_CHART_CANNOT_CREATE_TIMER", "Failed to create timer",
                4109, "ERR_CHART_WRONG_PROPERTY", "Wrong chart property ID",
                4110, "ERR_CHART_SCREENSHOT_FAILED", "Error creating screenshots",
                4111, "ERR_CHART_NAVIGATE_FAILED", "Error navigating through chart",
                4112, "ERR_CHART_TEMPLATE_FAILED", "Error applying template",
                4113, "ERR_CHART_WINDOW_NOT_FOUND", "Subwindow containing the indicator was not found",
                4114, "ERR_CHART_INDICATOR_CANNOT_ADD", "Error adding an indicator to chart",
                4115, "ERR_CHART_INDICATOR_CANNOT_DEL", "Error deleting an indicator from the chart",
                4116, "ERR_CHART_INDICATOR_NOT_FOUND", "Indicator not found on the specified chart",
                4201, "ERR_OBJECT_ERROR", "Error working with a graphical object",
                4202, "ERR_OBJECT_NOT_FOUND", "Graphical object was not found",
                4203, "ERR_OBJECT_WRONG_PROPERTY", "Wrong ID of a graphical object property",
                4204, "ERR_OBJECT_GETDATE_FAILED", "Unable to get date corresponding to the value",
                4205, "ERR_OBJECT_GETVALUE_FAILED", "Unable to get value corresponding to the date",
                4301, "ERR_MARKET_UNKNOWN_SYMBOL", "Unknown symbol",
                4302, "ERR_MARKET_NOT_SELECTED", "Symbol is not selected in MarketWatch",
                4303, "ERR_MARKET_WRONG_PROPERTY", "Wrong identifier of a symbol property",
                4304, "ERR_MARKET_LASTTIME_UNKNOWN", "Time of the last tick is not known (no ticks)",
                4305, "ERR_MARKET_SELECT_ERROR", "Error adding or deleting a symbol in MarketWatch",
                4401, "ERR_HISTORY_NOT_FOUND", "Requested history not found",
                4402, "ERR_HISTORY_WRONG_PROPERTY", "Wrong ID of the history property",
                4403, "ERR_HISTORY_TIMEOUT", "Exceeded history request timeout",
                4404, "ERR_HISTORY_BARS_LIMIT", "Number of requested bars limited by terminal settings",
                4405, "ERR_HISTORY_LOAD_ERRORS", "Multiple errors when loading history",
                4407, "ERR_HISTORY_SMALL_BUFFER", "Receiving array is too small to store all requested data",
                4501, "ERR_GLOBALVARIABLE_NOT_FOUND", "Global variable of the client terminal is not found",
                4502, "ERR_GLOBALVARIABLE_EXISTS", "Global variable of the client terminal with the same name already exists",
                4503, "ERR_GLOBALVARIABLE_NOT_MODIFIED", "Global variables were not modified",
                4504, "ERR_GLOBALVARIABLE_CANNOTREAD", "Cannot read file with global variable values",
                4505, "ERR_GLOBALVARIABLE_CANNOTWRITE", "Cannot write file with global variable values",
                4510, "ERR_MAIL_SEND_FAILED", "Email sending failed",
                4511, "ERR_PLAY_SOUND_FAILED", "Sound playing failed",
                4512, "ERR_MQL5_WRONG_PROPERTY", "Wrong identifier of the program property",
                4513, "ERR_TERMINAL_WRONG_PROPERTY", "Wrong identifier of the terminal property",
                4514, "ERR_FTP_SEND_FAILED", "File sending via ftp failed",
                4515, "ERR_NOTIFICATION_SEND_FAILED", "Failed to send a notification",
                4516, "ERR_NOTIFICATION_WRONG_PARAMETER", "Invalid parameter for sending a notification – an empty string or NULL has been passed to the SendNotification() function",
                4517, "ERR_NOTIFICATION_WRONG_SETTINGS", "Wrong settings of notifications in the terminal (ID is not specified or permission is not set)",
                4518, "ERR_NOTIFICATION_TOO_FREQUENT", "Too frequent sending of notifications",
                4519, "ERR_FTP_NOSERVER", "FTP server is not specified",
                4520, "ERR_FTP_NOLOGIN", "FTP login is not specified",
                4521, "ERR_FTP_FILE_ERROR", "File not found in the MQL5\\Files directory to send on FTP server",
                4522, "ERR_FTP_CONNECT_FAILED", "FTP connection failed",
                4523, "ERR_FTP_CHANGEDIR", "FTP path not found on server",
                4524, "ERR_FTP_CLOSED", "FTP connection closed",
                4601, "ERR_BUFFERS_NO_MEMORY", "Not enough memory for the distribution of indicator buffers",
                4602, "ERR_BUFFERS_WRONG_INDEX", "Wrong indicator buffer index",
                4603, "ERR_CUSTOM_WRONG_PROPERTY", "Wrong ID of the custom indicator property",
                4701, "ERR_ACCOUNT_WRONG_PROPERTY", "Wrong account property ID",
                4751, "ERR_TRADE_WRONG_PROPERTY", "Wrong trade property ID",
                4752, "ERR_TRADE_DISABLED", "Trading by Expert Advisors prohibited",
                4753, "ERR_TRADE_POSITION_NOT_FOUND", "Position not found",
                4754, "ERR_TRADE_ORDER_NOT_FOUND", "Order not found",
                4755, "ERR_TRADE_DEAL_NOT_FOUND", "Deal not found",
                4756, "ERR_TRADE_SEND_FAILED", "Trade request sending failed",
                4758, "ERR_TRADE_CALC_FAILED", "Failed to calculate profit or margin",
                4801, "ERR_INDICATOR_UNKNOWN_SYMBOL", "Unknown symbol",
                4802, "ERR_INDICATOR_CANNOT_CREATE", "Indicator cannot be created",
                4803, "ERR_INDICATOR_NO_MEMORY", "Not enough memory to add the indicator",
                4804, "ERR_INDICATOR_CANNOT_APPLY", "The indicator cannot be applied to another indicator",
                4805, "ERR_INDICATOR_CANNOT_ADD", "Error applying an indicator to chart",
                4806, "ERR_INDICATOR_DATA_NOT_FOUND", "Requested data not found",
                4807, "ERR_INDICATOR_WRONG_HANDLE", "Wrong indicator handle",
                4808, "ERR_INDICATOR_WRONG_PARAMETERS", "Wrong number of parameters when creating an indicator",
                4809, "ERR_INDICATOR_PARAMETERS_MISSING", "No parameters when creating an indicator",
                4810, "ERR_INDICATOR_CUSTOM_NAME", "The first parameter in the array must be the name of the custom indicator",
                4811, "ERR_INDICATOR_PARAMETER_TYPE", "Invalid parameter type in the array when creating an indicator",
                4812, "ERR_INDICATOR_WRONG_INDEX", "Wrong index of the requested indicator buffer",
                4901, "ERR_BOOKS_CANNOT_ADD", "Depth Of Market can not be added",
                4902, "ERR_BOOKS_CANNOT_DELETE", "Depth Of Market can not be removed",
                4903, "ERR_BOOKS_CANNOT_GET", "The data from Depth Of Market can not be obtained",
                4904, "ERR_BOOKS_CANNOT_SUBSCRIBE", "Error in subscribing to receive new data from Depth Of Market",
                5001, "ERR_TOO_MANY_FILES", "More than 64 files cannot be opened at the same time",
                5002, "ERR_WRONG_FILENAME", "Invalid file name",
                5003, "ERR_TOO_LONG_FILENAME", "Too long file name",
                5004, "ERR_CANNOT_OPEN_FILE", "File opening error",
                5005, "ERR_FILE_CACHEBUFFER_ERROR", "Not enough memory for cache to read",
                5006, "ERR_CANNOT_DELETE_FILE", "File deleting error",
                5007, "ERR_INVALID_FILEHANDLE", "A file with this handle was closed, or was not opening at all",
                5008, "ERR_WRONG_FILEHANDLE", "Wrong file handle",
                5009, "ERR_FILE_NOTTOWRITE", "The file must be opened for writing",
                5010, "ERR_FILE_NOTTOREAD", "The file must be opened for reading",
                5011, "ERR_FILE_NOTBIN", "The file must be opened as a binary one",
                5012, "ERR_FILE_NOTTXT", "The file must be opened as a text",
                5013, "ERR_FILE_NOTTXTORCSV", "The file must be opened as a text or CSV",
                5014, "ERR_FILE_NOTCSV", "The file must be opened as CSV",
                5015, "ERR_FILE_READERROR", "File reading error",
                5016, "ERR_FILE_BINSTRINGSIZE", "String size must be specified, because the file is opened as binary",
                5017, "ERR_INCOMPATIBLE_FILE", "A text file must be for string arrays, for other arrays - binary",
                5018, "ERR_FILE_IS_DIRECTORY", "This is not a file, this is a directory",
                5019, "ERR_FILE_NOT_EXIST", "File does not exist",
                5020, "ERR_FILE_CANNOT_REWRITE", "File can not be rewritten",
                5021, "ERR_WRONG_DIRECTORYNAME", "Wrong directory name",
                5022, "ERR_DIRECTORY_NOT_EXIST", "Directory does not exist",
                5023, "ERR_FILE_ISNOT_DIRECTORY", "This is a file, not a directory",
                5024, "ERR_CANNOT_DELETE_DIRECTORY", "The directory cannot be removed",
                5025, "ERR_CANNOT_CLEAN_DIRECTORY", "Failed to clear the directory probably one or more files are blocked and removal operation failed)",
                5026, "ERR_FILE_WRITEERROR", "Failed to write a resource to a file",
                5027, "ERR_FILE_ENDOFFILE", "Unable to read the next piece of data from a CSV file (FileReadString, FileReadNumber, FileReadDatetime, FileReadBool), since the end of file is reached",
                5030, "ERR_NO_STRING_DATE", "No date in the string",
                5031, "ERR_WRONG_STRING_DATE", "Wrong date in the string",
                5032, "ERR_WRONG_STRING_TIME", "Wrong time in the string",
                5033, "ERR_STRING_TIME_ERROR", "Error converting string to date",
                5034, "ERR_STRING_OUT_OF_MEMORY", "Not enough memory for the string",
                5035, "ERR_STRING_SMALL_LEN", "The string length is less than expected",
                5036, "ERR_STRING_TOO_BIGNUMBER", "Too large number, more than ULONG_MAX",
                5037, "ERR_WRONG_FORMATSTRING", "Invalid format string",
                5038, "ERR_TOO_MANY_FORMATTERS", "Amount of format specifiers more than the parameters",
                5039, "ERR_TOO_MANY_PARAMETERS", "Amount of parameters more than the format specifiers",
                5040, "ERR_WRONG_STRING_PARAMETER", "Damaged parameter of string type",
                5041, "ERR_STRINGPOS_OUTOFRANGE", "Position outside the string",
                5042, "ERR_STRING_ZEROADDED", "0 added to the string end, a useless operation",
                5043, "ERR_STRING_UNKNOWNTYPE", "Unknown data type when converting to a string",
                5044, "ERR_WRONG_STRING_OBJECT", "Damaged string object",
                5050, "ERR_INCOMPATIBLE_ARRAYS", "Copying incompatible arrays. String array can be copied only to a string array, and a numeric array - in numeric array only",
                5051, "ERR_SMALL_ASSERIES_ARRAY", "The receiving array is declared as AS_SERIES, and it is of insufficient size",
                5052, "ERR_SMALL_ARRAY", "Too small array, the starting position is outside the array",
                5053, "ERR_ZEROSIZE_ARRAY", "An array of zero length",
                5054, "ERR_NUMBER_ARRAYS_ONLY", "Must be a numeric array",
                5055, "ERR_ONEDIM_ARRAYS_ONLY", "Must be a one-dimensional array",
                5056, "ERR_SERIES_ARRAY", "Timeseries cannot be used",
                5057, "ERR_DOUBLE_ARRAY_ONLY", "Must be an array of type double",
                5058, "ERR_FLOAT_ARRAY_ONLY", "Must be an array of type float",
                5059, "ERR_LONG_ARRAY_ONLY", "Must be an array of type long",
                5060, "ERR_INT_ARRAY_ONLY", "Must be an array of type int",
                5061, "ERR_SHORT_ARRAY_ONLY", "Must be an array of type short",
                5062, "ERR_CHAR_ARRAY_ONLY", "Must be an array of type char",
                5063, "ERR_STRING_ARRAY_ONLY", "String array only",
                5100, "ERR_OPENCL_NOT_SUPPORTED", "OpenCL functions are not supported on this computer",
                5101, "ERR_OPENCL_INTERNAL", "Internal error occurred when running OpenCL",
                5102, "ERR_OPENCL_INVALID_HANDLE", "Invalid OpenCL handle",
                5103, "ERR_OPENCL_CONTEXT_CREATE", "Error creating the OpenCL context",
                5104, "ERR_OPENCL_QUEUE_CREATE", "Failed to create a run queue in OpenCL",
                5105, "ERR_OPENCL_PROGRAM_CREATE", "Error occurred when compiling an OpenCL program",
                5106, "ERR_OPENCL_TOO_LONG_KERNEL_NAME", "Too long kernel name (OpenCL kernel)",
                5107, "ERR_OPENCL_KERNEL_CREATE", "Error creating an OpenCL kernel",
                5108, "ERR_OPENCL_SET_KERNEL_PARAMETER", "Error occurred when setting parameters for the OpenCL kernel",
                5109, "ERR_OPENCL_EXECUTE", "OpenCL program runtime error",
                5110, "ERR_OPENCL_WRONG_BUFFER_SIZE", "Invalid size of the OpenCL buffer",
                5111, "ERR_OPENCL_WRONG_BUFFER_OFFSET", "Invalid offset in the OpenCL buffer",
                5112, "ERR_OPENCL_BUFFER_CREATE", "Failed to create an OpenCL buffer",
                5113, "ERR_OPENCL_TOO_MANY_OBJECTS", "Too many OpenCL objects",
                5114, "ERR_OPENCL_SELECTDEVICE", "OpenCL device selection error",
                5200, "ERR_WEBREQUEST_INVALID_ADDRESS", "Invalid URL",
                5201, "ERR_WEBREQUEST_CONNECT_FAILED", "Failed to connect to specified URL",
                5202, "ERR_WEBREQUEST_TIMEOUT", "Timeout exceeded",
                5203, "ERR_WEBREQUEST_REQUEST_FAILED", "HTTP request failed",
                5300, "ERR_NOT_CUSTOM_SYMBOL", "A custom symbol must be specified",
                5301, "ERR_CUSTOM_SYMBOL_WRONG_NAME", "The name of the custom symbol is invalid. The symbol name can only contain Latin letters without punctuation, spaces or special characters (may only contain '.', '_', '&' and '#'). It is not recommended to use characters <, >, :, ', /,\\, |, ?, *.",
                5302, "ERR_CUSTOM_SYMBOL_NAME_LONG", "The name of the custom symbol is too long. The length of the symbol name must not exceed 32 characters including the ending 0 character",
                5303, "ERR_CUSTOM_SYMBOL_PATH_LONG", "The path of the custom symbol is too long. The path length should not exceed 128 characters including 'Custom\\\\', the symbol name, group separators and the ending 0",
                5304, "ERR_CUSTOM_SYMBOL_EXIST", "A custom symbol with the same name already exists",
                5305, "ERR_CUSTOM_SYMBOL_ERROR", "Error occurred while creating, deleting or changing the custom symbol",
                5306, "ERR_CUSTOM_SYMBOL_SELECTED", "You are trying to delete a custom symbol selected in Market Watch",
                5307, "ERR_CUSTOM_SYMBOL_PROPERTY_WRONG", "An invalid custom symbol property",
                5308, "ERR_CUSTOM_SYMBOL_PARAMETER_ERROR", "A wrong parameter while setting the property of a custom symbol",
                5309, "ERR_CUSTOM_SYMBOL_PARAMETER_LONG", "A too long string parameter while setting the property of a custom symbol",
                5310, "ERR_CUSTOM_TICKS_WRONG_ORDER", "Ticks in the array are not arranged in the order of time",
                10004, "TRADE_RETCODE_REQUOTE", "Requote",
                10006, "TRADE_RETCODE_REJECT", "Request rejected",
                10007, "TRADE_RETCODE_CANCEL", "Request canceled by trader",
                10008, "TRADE_RETCODE_PLACED", "Order placed",
                10009, "TRADE_RETCODE_DONE", "Request completed",
                10010, "TRADE_RETCODE_DONE_PARTIAL", "Only part of the request was completed",
                10011, "TRADE_RETCODE_ERROR", "Request processing error",
                10012, "TRADE_RETCODE_TIMEOUT", "Request canceled by timeout",
                10013, "TRADE_RETCODE_INVALID", "Invalid request",
                10014, "TRADE_RETCODE_INVALID_VOLUME", "Invalid volume in the request",
                10015, "TRADE_RETCODE_INVALID_PRICE", "Invalid price in the request",
                10016, "TRADE_RETCODE_INVALID_STOPS", "Invalid stops in the request",
                10017, "TRADE_RETCODE_TRADE_DISABLED", "Trade is disabled",
                10018, "TRADE_RETCODE_MARKET_CLOSED", "Market is closed",
                10019, "TRADE_RETCODE_NO_MONEY", "There is not enough money to complete the request",
                10020, "TRADE_RETCODE_PRICE_CHANGED", "Prices changed",
                10021, "TRADE_RETCODE_PRICE_OFF", "There are no quotes to process the request",
                10022, "TRADE_RETCODE_INVALID_EXPIRATION", "Invalid order expiration date in the request",
                10023, "TRADE_RETCODE_ORDER_CHANGED", "Order state changed",
                10024, "TRADE_RETCODE_TOO_MANY_REQUESTS", "Too frequent requests",
                10025, "TRADE_RETCODE_NO_CHANGES", "No changes in request",
                10026, "TRADE_RETCODE_SERVER_DISABLES_AT", "Autotrading disabled by server",
                10027, "TRADE_RETCODE_CLIENT_DISABLES_AT", "Autotrading disabled by client terminal",
                10028, "TRADE_RETCODE_LOCKED", "Request locked for processing",
                10029, "TRADE_RETCODE_FROZEN", "Order or position frozen",
                10030, "TRADE_RETCODE_INVALID_FILL", "Invalid order filling type",
                10031, "TRADE_RETCODE_CONNECTION", "No connection with the trade server",
                10032, "TRADE_RETCODE_ONLY_REAL", "Operation is allowed only for live accounts",
                10033, "TRADE_RETCODE_LIMIT_ORDERS", "The number of pending orders has reached the limit",
                10034, "TRADE_RETCODE_LIMIT_VOLUME", "The volume of orders and positions for the symbol has reached the limit",
                10035, "TRADE_RETCODE_INVALID_ORDER", "Incorrect or prohibited order type",
                10036, "TRADE_RETCODE_POSITION_CLOSED", "Position with the specified POSITION_IDENTIFIER has already been closed",
                10038, "TRADE_RETCODE_INVALID_CLOSE_VOLUME", "A close volume exceeds the current position volume",
                10039, "TRADE_RETCODE_CLOSE_ORDER_EXIST", "A close order already exists for a specified position. This may happen when working in the hedging system:\\r\\n* when attempting to close a position with an opposite one, while close orders for the position already exist\\r\\n* when attempting to fully or partially close a position if the total volume of the already present close orders and the newly placed one exceeds the current position volume",
                10040, "TRADE_RETCODE_LIMIT_POSITIONS", "The number of open positions simultaneously present on an account can be limited by the server settings. After a limit is reached, the server returns the TRADE_RETCODE_LIMIT_POSITIONS error when attempting to place an order. The limitation operates differently depending on the position accounting type:\\r\\n* Netting — number of open positions is considered. When a limit is reached, the platform does not let placing new orders whose execution may increase the number of open positions. In fact, the platform allows placing orders only for the symbols that already have open positions. The current pending orders are not considered since their execution may lead to changes in the current positions but it cannot increase their number.\\r\\n* Hedging — pending orders are considered together with open positions, since a pending order activation always leads to opening a new position. When a limit is reached, the platform does not allow placing both new market orders for opening positions and pending orders.",
                10041, "TRADE_RETCODE_REJECT_CANCEL", "The pending order activation request is rejected, the order is canceled",
                10042, "TRADE_RETCODE_LONG_ONLY", "The request is rejected, because the 'Only long positions are allowed' rule is set for the symbol (POSITION_TYPE_BUY)",
                10043, "TRADE_RETCODE_SHORT_ONLY", "The request is rejected, because the 'Only short positions are allowed' rule is set for the symbol (POSITION_TYPE_SELL)",
                10044, "TRADE_RETCODE_CLOSE_ONLY", "The request is rejected, because the 'Only position closing is allowed' rule is set for the symbol",
                70010, "RECV_TRADES_IS_NOT_SUPPORTED", "No Trades. Subscription is not possible",
            };
            // Walks the array one triple at a time. The test i + 2 < rows.Length admits a group
            // only when all three of its slots exist. A trailing group with only one or two values
            // is silently skipped rather than read past the end. For example, with 9 elements the
            // loop visits i = 0, 3 and 6 and then stops at i = 9. With 10 elements it also stops
            // after i = 6, because 9 + 2 is not below 10, so the tenth value is ignored.
            for (int i = 0; i + 2 < rows.Length; i += 3)
                _errs.Add((int)rows[i], Tuple.Create<string, string>((string)rows[i + 1], (string)rows[i + 2]));
        }

        /// <summary>
        /// Returns display text for a code and never returns null. A code present in the table
        /// gives its stored description, so 4301 yields "Unknown symbol". Any code missing from the
        /// table falls back to generated text, so callers can pass any int, including zero and
        /// negative values. Zero is in the table and returns the success description. The symbolic
        /// name kept in Item1 is not part of the result. Only the description in Item2 is returned.
        /// </summary>
        public static string TextForCode(int code)
        {
            // Hz is a local function that captures the code parameter of TextForCode. It therefore
            // needs only the prefix word, and both fallback cases share one format. It is called
            // only from the miss branch below, so a found code never builds this string.
            string Hz(string pre)
            {
                // Formats the code twice: once in decimal, and once with the X specifier, which
                // writes uppercase hexadecimal with no padding. For example, 4406 is not in the
                // table and gives "Unknown error 4406/0x1136". For a negative int, X prints the
                // two's-complement bits, so -1 gives "Unknown error -1/0xFFFFFFFF".
                return $"{pre} error {code}/0x{code:X}";
            }
            // Receives the matching Tuple when the lookup succeeds. On a miss it is left null, and
            // it is only read inside the success branch, so the null is never dereferenced.
            System.Tuple<string, string> s;
            // A single hashed lookup decides between the stored description and the generated
            // fallback. TryGetValue is used instead of the indexer, so an unknown code takes the
            // else branch instead of throwing KeyNotFoundException.
            if (_errs.TryGetValue(code, out s))
            {
                // Item2 is the third value of the matching source triple, the plain-language
                // description. It can contain characters such as dashes and quotes copied from the
                // table.
                return s.Item2;
            } else
            {
                // Any code above 0xFFFF (65535) that is missing from the table is labelled "User".
                // Everything else, including zero, negatives and unlisted values up to 65535, is
                // labelled "Unknown". For example, 70011 is not listed and gives "User error
                // 70011/0x1117B". 70010 is listed, so it returns its stored description and never
                // reaches this branch, even though it is above 0xFFFF.
                return Hz(code > 0xFFFF ? "User" : "Unknown");
            }

        }
    }
}
