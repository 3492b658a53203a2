/*
 * Settable error contract: an integer status, message text and associated RequestInfo.
 */
namespace TelneRen.Backend.VO {

    public interface IServiceError {

        int         status  { get; set; }
        string      message { get; set; }
        RequestInfo info    { get; set; }

    }

}
