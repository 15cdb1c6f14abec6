// Stand-in for the Adjust analytics SDK (not Adjust's): it records and logs the app token it is started with and
// the event tokens it is sent.
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk {
	public enum AdjustEnvironment { Sandbox, Production }

	public enum AdjustLogLevel { Verbose, Debug, Info, Warn, Error, Assert, Suppress }

	public class AdjustConfig {
		public readonly string appToken;
		public readonly AdjustEnvironment environment;
		public AdjustLogLevel logLevel;

		public AdjustConfig(string _appToken, AdjustEnvironment _environment) {
			appToken = _appToken;
			environment = _environment;
		}
	}

	public class AdjustEvent {
		public readonly string eventToken;

		public AdjustEvent(string _eventToken) {
			eventToken = _eventToken;
		}
	}

	public static class Adjust {
		/// <summary> Host-only record: the last config started. </summary>
		public static AdjustConfig started { get; private set; }

		/// <summary> Host-only record: the event tokens tracked. </summary>
		public static readonly List<string> tracked = new List<string>();

		public static void start(AdjustConfig _config) {
			started = _config;
			UnityEngine.Debug.Log("Adjust.start: " + _config.appToken + " (" + _config.environment + ", " + _config.logLevel + ")");
		}

		public static void trackEvent(AdjustEvent _event) {
			tracked.Add(_event.eventToken);
			UnityEngine.Debug.Log("Adjust.trackEvent: " + _event.eventToken);
		}

		internal static void Reset() {
			started = null;
			tracked.Clear();
		}
	}
}
