namespace ZalnoVel.BizService.Native
{
    /// <summary>
    /// 转换到PDF的枚举类
    /// </summary>
    public enum CONVPDF
    {
        // 转换为PDF
        CP_PDF = 0,
        // 转换为HTML
        CP_HTML = 1,
        // 转换为文本文件
        CP_TEXT = 2,
        // 转换为图片
        CP_IMG = 3
    }
}
