namespace ZalnoVel.BizService.ThreadPool
{
    /// <summary>
    /// 工作项状态
    /// </summary>
    public enum WorkStatus
    {
        /// <summary>
        /// 工作失败
        /// </summary>
        FAILURE,

        /// <summary>
        /// 工作成功
        /// </summary>
        SUCCESS,
        FAILED = FAILURE, FAIL = FAILURE, Faulted = FAILURE,
        Success = SUCCESS, Succeed = SUCCESS, Suceeded = SUCCESS, Done = SUCCESS, Completed = SUCCESS
    }
}
