/// <summary>
/// Lazily created singleton that holds only shared event-name constants; Instance builds it on
/// first read and returns that same object afterwards.
/// </summary>
public class GameManager
{

    private static GameManager m_Instance;

    public const string EVENT_UNLOCK_CONTENT = "event_unlock_content";
    public const string EVENT_UNLOCK_LEVEL = "event_unlock_level";
    public const string EVENT_POPUP = "event_popup";
    public const string EVENT_UIEVENT_SET_PROGRESS = "EVENT_UIEVENT_SET_PROGRESS";

    public static GameManager Instance
    {
        get
        {
            if (m_Instance == null){
                m_Instance = new GameManager();
            }
            return m_Instance;
        }
    }

}
