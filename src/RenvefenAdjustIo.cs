/*
 * Unity component that starts the Adjust SDK when its object awakes and lets any code track an
 * event by passing the event's token to a static method.
 */
using UnityEngine;
using com.adjust.sdk;

public class RenvefenAdjustIo : MonoBehaviour {

    public string appTokenIosFull;
    public string appTokenIosFree;
    public string appTokenAndroidFull;
    public string appTokenAndroidFree;

    // ========================================
    // Eventos customizados do Adjust.io
    // Cada evento tem um token único por app+plataforma
    // Configurar valores na Unity (Inspector)
    // ========================================
    [System.Serializable]
    public sealed class AdjustIoEvent
    {
        public string eventName;
        public string tokenIosFull;
        public string tokenAndroidFull;
        public string tokenIosFree;
        public string tokenAndroidFree;
    }
    /// <summary>
    /// Array filled in the Inspector, with one entry per custom event and its token for each app
    /// and platform pair.
    /// </summary>
    public AdjustIoEvent[] customEvents;

    // ========================================
    // Implementação interna
    // ========================================
    static RenvefenAdjustIo instance;
    static string token = "error";

    void Awake()
    {
        // Static, so it holds whichever component awoke last.
        instance = this;

        // Awake uses the Android free token here on every platform.
        token = appTokenAndroidFree;

        Debug.Log("AdjustIo token: " + token + " (production mode)");

        // Production environment is paired with verbose logging.
        AdjustConfig config = new AdjustConfig(token, AdjustEnvironment.Production) { logLevel = AdjustLogLevel.Verbose };
        Adjust.start(config);
    }

    // ========================================
    // Interface pública
    // ========================================
    public static void LogEvent(string _token)
    {
        Debug.Log("Adjust: LogEvent - " + _token);

        // A new event is created on each call from the given token alone, with no lookup in
        // customEvents.
        AdjustEvent adjustEvent = new AdjustEvent(_token);
        Adjust.trackEvent(adjustEvent);
    }
}
