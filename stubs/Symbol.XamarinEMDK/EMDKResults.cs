// Stand-in for Symbol.XamarinEMDK.EMDKResults: the outcome of an EMDK call.
namespace Symbol.XamarinEMDK
{
    public class EMDKResults : Java.Lang.Object
    {
        public enum STATUS_CODE
        {
            Success,
            Failure
        }

        internal EMDKResults(STATUS_CODE statusCode)
        {
            StatusCode = statusCode;
        }

        public STATUS_CODE StatusCode { get; }
    }
}
