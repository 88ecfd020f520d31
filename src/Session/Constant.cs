/*
 * Fixed values for the session: the accepted account type names, the service name "android" with
 * protocol version 2, and default device context values giving an Android id, a device and SDK
 * pair and a version number.
 */
namespace FreeApkDownloader.Session
{
    public class Constant
    {
        public class AccountType
        {
            public const string Google = "GOOGLE";

            public const string Hosted = "HOSTED";

            public const string HostedOrGoogle = "HOSTED_OR_GOOGLE";
        }

        public class Config
        {
            public const string Service = "android";
            public const int ProtocolVersion = 2;
        }

        public class DefaultContext
        {
            public const string AndroidId = "0123456789123456";

            public const string DeviceAndSdk = "passion:9";

            public const int Unknown1 = 0;

            public const int Version = 2009011;
        }
    }
}
