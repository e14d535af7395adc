/*
 * Awaits a scaled-time delay on the Update loop and turns its outcome into a bool.
 */
using System.Threading;
using Cysharp.Threading.Tasks;

namespace Game
{
    public class UniTaskUtils
    {
        public static async UniTask<bool> Timer(float seconds, CancellationTokenSource source = null)
        {
            try
            {
                if (source == null)
                    await UniTask.WaitForSeconds(seconds,false, PlayerLoopTiming.Update);
                else
                    await UniTask.WaitForSeconds(seconds,false, PlayerLoopTiming.Update,source.Token);

                return true;
            }
            catch
            {
                // Cancellation through the source's token, or any other exception, lands here, so
                // callers see false instead of an exception.
                return false;
            }
        }
    }
}
