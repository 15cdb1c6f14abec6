/*
 * Each test builds a fresh scene with TestScene.Build, feeds head-tracking or arrow-key input,
 * advances frames through EngineHost, and then checks the camera and lookat transforms or what the
 * Adjust stub recorded.
 */
using com.adjust.sdk;
using UnityEngine;
using Xunit;

public class HeadAndAnalyticsTests {
	[Fact]
	public void TrackingEventMovesCameraAndLookatAndLooksWithNoRoll() {
		GameScene scene = TestScene.Build();
		HeadTrackingReceiver.Feed(0.5f, 0.2f, true);
		EngineHost.Frame(0.1f);
		Transform camera = scene.camera.transform;
		Assert.Equal(0.5f, camera.localPosition.x, 3);
		Assert.Equal(0.2f, camera.localPosition.y, 3);
		// The lookat is expected to move opposite the head at half the distance, at depth 10: 0.5
		// gives -0.25 and 0.2 gives -0.1.
		Assert.Equal(-0.25f, scene.lookat.transform.localPosition.x, 3);
		Assert.Equal(-0.1f, scene.lookat.transform.localPosition.y, 3);
		Assert.Equal(10f, scene.lookat.transform.localPosition.z, 3);
		// looks down (positive x) and to the left (yaw below 360) toward the lookat, no roll
		Assert.Equal(1.709f, camera.localEulerAngles.x, 2);
		Assert.Equal(355.71f, camera.localEulerAngles.y, 2);
		Assert.Equal(0f, camera.localEulerAngles.z);
	}

	[Fact]
	public void ArrowKeysMoveWithinHalfAndDriftBackToZero() {
		GameScene scene = TestScene.Build();
		// With isTracking false, the fed 0.3 is not expected to show up; the arrow keys move the
		// camera instead.
		HeadTrackingReceiver.Feed(0.3f, 0.3f, false);
		EngineHost.SetKey(KeyCode.LeftArrow, true);
		EngineHost.SetKey(KeyCode.DownArrow, true);
		EngineHost.Run(0.5f, 0.1f);
		// Five 0.1 s frames move 0.25, a rate of 0.5 a second; two more seconds stop at the 0.5
		// limit.
		Assert.Equal(-0.25f, scene.camera.transform.localPosition.x, 3);
		Assert.Equal(0.25f, scene.camera.transform.localPosition.y, 3);
		EngineHost.Run(2f, 0.1f);
		Assert.Equal(-0.5f, scene.camera.transform.localPosition.x, 3);
		EngineHost.SetKey(KeyCode.LeftArrow, false);
		EngineHost.SetKey(KeyCode.DownArrow, false);
		// Once the keys are released, the camera drifts back at the same rate: from -0.5 to -0.25
		// in 0.5 s, then to exactly 0 a second later.
		EngineHost.Run(0.5f, 0.1f);
		Assert.Equal(-0.25f, scene.camera.transform.localPosition.x, 3);
		EngineHost.Run(1f, 0.1f);
		Assert.Equal(0f, scene.camera.transform.localPosition.x);
		Assert.Equal(0f, scene.camera.transform.localPosition.y);
	}

	[Fact]
	public void AdjustStartsWithTheAndroidFreeTokenAndTracksTheGivenToken() {
		TestScene.Build();
		Assert.Equal("app-android-free", Adjust.started.appToken);
		Assert.Equal(AdjustEnvironment.Production, Adjust.started.environment);
		Assert.Equal(AdjustLogLevel.Verbose, Adjust.started.logLevel);
		RenvefenAdjustIo.LogEvent("level-done");
		Assert.Equal(new[] { "level-done" }, Adjust.tracked);
	}
}
