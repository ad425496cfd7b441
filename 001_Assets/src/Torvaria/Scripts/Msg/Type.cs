namespace Torvaria.Msg
{
    /// 앱이 씬에 알리는 메시지의 종류
    public enum Type
    {
        /// <summary>
        /// Kinds of message passed from the app to a scene.
        /// </summary>
        Request,
        Response,
        GlobalEvent,
    }
}
