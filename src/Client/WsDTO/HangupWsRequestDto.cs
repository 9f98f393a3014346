/*
 * A hangup request whose params carry only the transport ID and call inherited from
 * BaseCallOpParamsDto.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    public class HangupWsRequestDto :
        BaseWsRequestDtoWithParams<HangupWsRequestDto.ParamsDto>
    {
        public class ParamsDto : BaseCallOpParamsDto
        {
        }
    }
}
