/*
 * Runs a work as a sequence of steps: OnStepStart once, then DoNext and OnStepCompleted for each
 * step while HasNext is true, and OnWholeStepCompleted after the last step. A subclass must
 * advance its position in DoNext or OnStepCompleted, or the loop never ends.
 */
namespace ZalnoVel.BizService.ThreadPool
{
    /// <summary>
    /// 集合性质工作，用于需要重复进行一定步骤的工作
    /// 允许重复次数为1
    /// </summary>
    public abstract class CollectionWork : Work
    {
        private const int MAX_TRYCOUNT = 1;

        public override bool Execute()
        {
            OnStepStart();
            while (HasNext)
            {
                // Cancellation is checked before each step and returns at once, so
                // OnWholeStepCompleted is skipped for a cancelled work.
                if (Amib.Threading.SmartThreadPool.IsWorkItemCanceled)
                {
                    return true;
                }
                // The result of DoNext is ignored here and Execute returns true either way, so a
                // subclass must report step results itself.
                DoNext();
                OnStepCompleted();
            }
            OnWholeStepCompleted();
            return true;
        }
        /// <summary>
        /// 是否还有可工作的对象
        /// </summary>
        public abstract bool HasNext { get; }

        /// <summary>
        /// 正在当前对象执行
        /// </summary>
        /// <returns>当前步骤是否成功完成</returns>
        public abstract bool DoNext();
        /// <summary>
        /// 开始一个循环前进行的操作
        /// </summary>
        protected virtual void OnStepStart() { }
        /// <summary>
        /// 一个对象处理完后的操作
        /// </summary>
        protected virtual void OnStepCompleted() { }
        /// <summary>
        /// 所有循环完成后，执行操作
        /// </summary>
        protected virtual void OnWholeStepCompleted() { }
    }
}
