/*
 * Result codes for conversion and upload work, where zero means success and each negative value
 * names one failure, plus three page-turn style choices.
 */
namespace ZalnoVel.UI.Common
{
    public enum ConvertResult
    {
        Success = 0,
        UnkownError = -1,
        FileNotExits = -2,
        ConvertFailed = -3,
        UploadFailed = -4
    }

    public enum TurnPageStyleEnum
    {
        NoStyle = 0,
        FadeStyle = 1,
        PageStyle = 2
    }

    public enum UploadResult
    {
        Success = 0,
        UnkownError = -1,
        DeserializeError = -2,
        HasUnCompletedRequest = -3
    }
}
