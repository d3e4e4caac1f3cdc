namespace ZalnoVel.BizService.Native
{
    /// <summary>
    /// IDw返回数据
    /// </summary>
    public class IdwResponse
    {
        ///<summary>
        ///状态码：0 成功，1 失败
        ///</summary>	
        public int Code { get; set; }
        ///<summary>
        ///token
        ///</summary>	
        public string Token { get; set; }
        ///<summary>
        ///错误信息
        ///</summary>	
        public string ErrorMsg { get; set; }
        ///<summary>
        ///sdid
        ///</summary>
        public string SDID { get; set; }
        
    }
}
