namespace DT_195
{
    /// <summary>
    /// The kind of message passed along with its text.
    /// </summary>
    public enum MsgType
    {
        Info,/*信息消息*/
        Status,/*状态消息*/
        CMD,/*命令消息*/
        Error,/*错误消息*/
    }
}
