/*
 * Bundles a trial response with client info so both travel as one object.
 */
namespace CoreServiceDTO.Contracts
{
    public class AllStatusesDTO
    {
        public TrialResponse TrialResponse { get; set; }
        public RestApiClientInfo ClientInfo { get; set; }
    }
}
