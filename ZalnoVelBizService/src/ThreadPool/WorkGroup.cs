/*
 * Holds no state or behavior; it defines only a parameterless constructor.
 */
using Amib.Threading;

namespace ZalnoVel.BizService.ThreadPool
{
    public class WorkGroup
    {
        public WorkGroup()
        {

        }
    }
}
