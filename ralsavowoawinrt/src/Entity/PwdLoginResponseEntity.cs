namespace ralsavo.woa.winrt.Entity
{
    /// <summary>
    /// 密码登录结果, built by PwdLoginService from the server reply.
    /// </summary>
    public class PwdLoginResponseEntity
    {
        /// <summary>
        /// 0 登录完成, 1 密宝随机码, 2 密宝挑战码, 3 安全卡; -1 when the reply names none.
        /// </summary>
        public int AuthenState { get; set; }

        /// <summary>
        /// 通行证ID
        /// </summary>
        public long SelravikID { get; set; }

        /// <summary>
        /// 登录会话
        /// </summary>
        public string SessionID { get; set; }

        /// <summary>
        /// 密宝随机码 (AuthenState 1)
        /// </summary>
        public string RandomNum { get; set; }

        /// <summary>
        /// 密宝挑战码 (AuthenState 2)
        /// </summary>
        public string Challenge { get; set; }

        /// <summary>
        /// 安全卡坐标 (AuthenState 3)
        /// </summary>
        public string[] ECardPos { get; set; }

        /// <summary>
        /// 0 when the server answered succ, otherwise its ResultCode (-1 if not a number).
        /// </summary>
        public int RetValue { get; set; }
    }
}
