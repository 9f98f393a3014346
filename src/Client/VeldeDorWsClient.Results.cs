using System;
using System.Threading.Tasks;
using Device.VeldeDor.Client.WsDTO;

namespace Device.VeldeDor.Client
{
    public partial class VeldeDorWsClient
    {
        /// <summary>
        /// Sends the request and waits at most WaitTimeout ms for the reply with its cseq, which
        /// OnMessage hands to the waiting task.
        /// </summary>
        public async Task<T> SendForResult<T>(BaseWsRequestDto request)
        {
            var json = ConvertToJson(request);
            var task = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            taskList[request.Cseq] = task;

            ws.Send(json);
            send?.Invoke(json);

            if (await Task.WhenAny(task.Task, Task.Delay(WaitTimeout)) != task.Task)
            {
                taskList.TryRemove(request.Cseq, out _);
                throw new TimeoutException($"No reply to {request.Method} within {WaitTimeout} ms.");
            }

            return (T)await task.Task;
        }
    }
}
