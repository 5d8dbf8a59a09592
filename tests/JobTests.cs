using System.Linq;
using UnityEngine;
using Xunit;

// The tests share the engine stand-in's static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test a job of the game, each started as the example starts it: scene 0, then the menu.
public class JobTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test begins from a freshly built menu.
    /// </summary>
    public JobTests() => Host.Start();

    static void Play(params string[] lines)
    {
        foreach (var line in lines) Host.Do(line);
    }

    /// <summary>
    /// Both read only what the last frame drew; Shows matches a text prefix on a control of any
    /// kind.
    /// </summary>
    static string[] Shown(string kind) => GUI.screen.Where(c => c.kind == kind).Select(c => c.text).ToArray();
    static bool Shows(string text) => GUI.screen.Any(c => c.text.StartsWith(text));
    /// <summary>
    /// Inactive cameras stay in the scene list, so they are filtered out here by activeSelf.
    /// </summary>
    static string[] ActiveCameras() => Engine.Scene.Where(g => g.name.EndsWith("Camera") && g.activeSelf).Select(g => g.name).ToArray();
    static CarScript Car => CarScript.instance;
    static Transform Find(string name) => GameObject.Find(name).transform;
    /// <summary>
    /// Passes when the two points lie within 0.05 of each other; the message prints both.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 0.05f, $"{expected.x} {expected.y} {expected.z} ~ {actual.x} {actual.y} {actual.z}");
    static Vector3 Forward(Transform t) => t.rotation * Vector3.forward;

    [Fact]
    public void StartLoadsTheMenu()
    {
        // Loading scene 1 destroyed scene 0's object, so no StartScene is left.
        Assert.Empty(GameObject.FindObjectsOfType<StartScene>());
        Assert.Equal(new[] { "Gyro: False", "Camera following", "Start", "Bye.." }, Shown("Button"));
        Assert.Equal(new[] { "Time limit (sec):", "Laps count:" }, Shown("Label"));
        Assert.Equal(new[] { "120", "3" }, Shown("TextField"));
    }

    [Fact]
    public void TiltSwitchDropsTouchButtons()
    {
        // The clicked frame drew the button before reporting the click, so one more frame is
        // needed to see its new text.
        Play("click Gyro", "frames 1");
        Assert.True(Shows("Gyro: True"));
        Play("click Start");
        Assert.Empty(Shown("Texture"));
        // Set directly, since no texture is drawn that could be touched by name.
        Input.touches = new[] { new Touch { position = new Vector2(1152, 288) } };
        Play("frames 20");
        Assert.Equal(0, Car.rigidbody.velocity.magnitude);
    }

    [Fact]
    public void CameraChoiceKeepsOneCameraOn()
    {
        Play("click Camera", "frames 1");
        Assert.True(Shows("Camera fixed"));
        Assert.Equal(new[] { "Fixed Camera" }, ActiveCameras());
        Play("click Camera", "frames 1");
        Assert.Equal(new[] { "Main Camera" }, ActiveCameras());
    }

    [Fact]
    public void SettingsSetTimeLimitAndLaps()
    {
        // The laps field reads back "0" after the non-numeric "x".
        Play("type 1 45", "type 2 x", "frames 1");
        Assert.Equal(new[] { "45", "0" }, Shown("TextField"));
        // Laps are still 0 from above. A non-numeric or zero time limit leaves the game in the
        // menu, and a valid limit with no laps to run goes straight to win.
        Play("type 1 abc", "click Start");
        Assert.Equal(0, InterfaceScoreService.instance.MaxRaceTime);
        Assert.Equal(GameStats.starting, MainLogicGameObj._gameStat);
        Play("type 1 0", "click Start");
        Assert.Equal(GameStats.starting, MainLogicGameObj._gameStat);
        Play("type 1 30", "click Start", "frames 1");
        Assert.Equal(GameStats.win, MainLogicGameObj._gameStat);
    }

    [Fact]
    public void StartSetsTheRaceGoing()
    {
        // The tilt set before Start is the reference pose, which is why GyroX reads 0 afterwards.
        Play("tilt 15 0", "click Start", "frames 1");
        Assert.Equal(GameStats.going, MainLogicGameObj._gameStat);
        Assert.Equal(new[] { "Lap: 1/3", "Time left: 120\n1: 0\n", "none" }, Shown("Label"));
        Play("hold D", "frames 1");
        Assert.Equal(7.2f, Car.SteerAngle, 3);
        Assert.Equal(0, MainLogicGameObj.instance.GyroX, 3);
    }

    [Fact]
    public void ByeQuits()
    {
        Play("click Bye");
        Assert.True(Engine.HasQuit);
    }

    [Fact]
    public void BackKeyReturnsToTheMenuOrQuits()
    {
        // With no laps the race is won in its first frame, and Escape from there brings back the
        // menu. From the menu, Escape quits only while the banner is closed.
        Play("type 2 0", "click Start", "frames 1", "press Escape");
        Assert.True(Shows("Start"));
        OSHookBridge.OpenBanner(true);
        Play("press Escape");
        Assert.False(Engine.HasQuit);
        OSHookBridge.OpenBanner(false);
        Play("press Escape");
        Assert.True(Engine.HasQuit);
    }

    [Fact]
    public void KeysDriveAndSteerTheOtherWayReversing()
    {
        // Thirty frames of W build forward speed before D is held. The right turn shows as a yaw
        // between 1 and 180 degrees, and reversing with A turns the car the same way.
        Play("click Start", "hold W", "frames 30", "hold D", "frames 5");
        Assert.True(Car.rigidbody.velocity.z > 5);
        Assert.Equal(30, Car.SteerAngle);
        Play("frames 10", "release D", "release W", "frames 5");
        Assert.InRange(Car.transform.eulerAngles.y, 1, 180);
        Assert.Equal(0, Car.SteerAngle);
        Host.Start();
        Play("click Start", "hold S", "hold A", "frames 10");
        Assert.True(Car.transform.position.z < -0.5f);
        Assert.InRange(Car.transform.eulerAngles.y, 1, 180);
    }

    [Fact]
    public void TouchButtonsDrive()
    {
        Play("click Start");
        Assert.Equal(new[] { "fwd", "back", "right", "left" }, Shown("Texture"));
        // Touches add up, so both buttons are pressed at once.
        Play("touch fwd", "touch right", "frames 10");
        Assert.True(Car.rigidbody.velocity.z > 5);
        Assert.Equal(30, Car.SteerAngle);
    }

    [Fact]
    public void TiltDrivesSteersAndRollsTheCamera()
    {
        // Against the pose at Start, 0 is 15 over it and -40 is 25 under it.
        Play("click Gyro", "tilt -15 0", "click Start", "tilt 0 3", "frames 20");
        Assert.True(Car.rigidbody.velocity.z < -1);
        Assert.Equal(0, Car.SteerAngle);
        Play("tilt -40 0", "frames 50");
        Assert.True(Car.rigidbody.velocity.z > 1);
        Play("tilt -40 50", "frames 20");
        Assert.Equal(5000, Car.SteerAngleRotateSpeed);
        Assert.Equal(-30, Car.SteerAngle);
        Assert.Equal(30, Find("Main Camera").eulerAngles.z, 1);
    }

    [Fact]
    public void SurfaceSetsGripAndDrag()
    {
        // Drag is 3.2 before Start, 0.2 on the road and 2.4 on Terrain. With neither surface,
        // holding W leaves the car still.
        Assert.Equal(3.2f, Car.rigidbody.drag, 3);
        Play("click Start", "frames 1");
        Assert.Equal(0.2f, Car.rigidbody.drag, 3);
        Play("leave Trace1", "enter Terrain", "frames 1");
        Assert.Equal(2.4f, Car.rigidbody.drag, 3);
        Play("leave Terrain", "hold W", "frames 10");
        Assert.Equal(0.2f, Car.rigidbody.drag, 3);
        Assert.Equal(0, Car.rigidbody.velocity.magnitude);
    }

    [Fact]
    public void CheckpointsCountOnlyInOrder()
    {
        // Entering 2 and Finish before 1 counts for nothing, so only 1 counts and the next wanted
        // point is 2.
        Play("click Start", "enter 2", "enter Finish", "enter 1", "frames 1");
        Assert.Equal(2, InterfaceScoreService.instance.NextWpoint);
        Assert.Equal("Checkpoint", Shown("Label")[2]);
        Assert.True(InterfaceScoreService.instance.animation.isPlaying);
        // In 3, 2, 3 only the first 3 counts. Finish then closes lap 1, whose time shows as "1: 1"
        // after about a second of 0.02 s frames.
        Play("enter 3", "enter 2", "enter 3", "frames 50", "enter Finish", "frames 1");
        Assert.Equal(new[] { "Lap: 2/3", "Time left: 119\n1: 1\n2: 0\n", "Next Lap" }, Shown("Label"));
    }

    [Fact]
    public void AllLapsWin()
    {
        Play("type 2 1", "click Start", "frames 10", "enter 1", "enter 2", "enter 3", "enter Finish", "frames 2");
        // Ten frames of 0.02 s plus the Start frame make a lap of about 0.2 s, which the pattern
        // allows as 0.1… or 0.2….
        Assert.Matches("^You Win!\nResults:\nLap 1: 0\\.[12][0-9]*\n$", Shown("Box")[0]);
        Assert.Equal(new[] { "Cinema Camera" }, ActiveCameras());
        Play("click Main menu", "frames 2");
        Assert.True(Shows("Start"));
    }

    [Fact]
    public void TimeOutLosesWithTheFinishedLaps()
    {
        // A 1 s limit runs out within the 60 frames (1.2 s). The lap finished before then is still
        // listed, and the cinema camera sits 4 above the car.
        Play("type 1 1", "click Start", "enter 1", "enter 2", "enter 3", "enter Finish", "frames 60");
        Assert.Matches("^You Lose!\nResults:\nLap 1: [0-9.]+\n$", Shown("Box")[0]);
        Assert.Equal(new[] { "Cinema Camera" }, ActiveCameras());
        Near(Car.transform.position + Vector3.up * 4, Find("Cinema Camera").position);
        Play("click Main menu", "frames 2");
        Assert.True(Shows("Start"));
    }

    [Fact]
    public void FollowCameraStaysBehindAndAbove()
    {
        Play("frames 300");
        var camera = Find("Main Camera");
        // 300 frames are 6 s, long enough for the follow camera to settle 2.5 above and 10 behind
        // the car, looking at it.
        Near(Car.transform.position + new Vector3(0, 2.5f, -10), camera.position);
        Near((Car.transform.position - camera.position).normalized, Forward(camera));
    }

    [Fact]
    public void CinemaCameraLooksAtTheCar()
    {
        Play("type 2 0", "click Start", "frames 2");
        var camera = Find("Cinema Camera");
        Near((Car.transform.position - camera.position).normalized, Forward(camera));
    }

    [Fact]
    public void FixedCameraKeepsItsRotationRolledByTilt()
    {
        Play("click Camera", "click Gyro", "click Start", "tilt 0 12", "frames 5");
        // Comparing up vectors checks both the pitch of 30 and the roll of 12 taken from the
        // tilt's z.
        Near(Quaternion.Euler(30, 0, 12) * Vector3.up, Find("Fixed Camera").rotation * Vector3.up);
    }

    [Fact]
    public void CarLoaderReplacesTheCar()
    {
        var old = GameObject.Find("CarObj");
        var loader = GameObject.FindObjectsOfType<CarLoader>()[0];
        loader.SetPrefabCar();
        var car = Assert.Single(GameObject.FindObjectsOfType<CarScript>()).gameObject;
        Assert.NotSame(old, car);
        Assert.Equal("CarObj", car.name);
        Assert.Same(car, loader.ccs.CarObj);
        Assert.Same(car.transform, loader.followCam.target);
        // Instantiate pointed the copy's FWheels at its own wheels, so their parent is the new car
        // rather than the prefab.
        Assert.Same(car.transform, car.GetComponent<CarScript>().FWheels[1].transform.parent);
    }

    [Fact]
    public void WheelsSpinBackwardsReversing()
    {
        Play("click Start", "hold W", "frames 10");
        // Children keep their creation order, so this is the last wheel built, at x 1, z -1.5.
        var wheel = Car.transform.children[3];
        Assert.InRange(Spin(wheel), 1, 179);
        Play("release W", "hold S", "frames 40");
        Assert.InRange(Spin(wheel), -179, -1);
    }

    static float Spin(Transform wheel)
    {
        float before = wheel.localRotation.eulerAngles.z;
        Host.Do("frames 1");
        // Folds the change over one frame into -180..180: 350 before and 10 after give (10 - 350 +
        // 540) % 360 - 180 = 20. The sum stays positive, so % never sees a negative value.
        return (wheel.localRotation.eulerAngles.z - before + 540) % 360 - 180;
    }

    [Fact]
    public void SpaceSpinsTheCube()
    {
        Play("hold Space", "frames 10");
        Assert.InRange(Find("Cube").eulerAngles.y, 0.01f, 180);
        // Extra rendered frames between physics steps add no torque.
        float steady = Find("Cube").eulerAngles.y;
        Host.Start();
        Play("hold Space");
        // This runs twenty frames, of which only ten run FixedUpdate and the physics step, as many
        // as the ten frames above.
        for (int i = 0; i < 10; i++) { Engine.Frame(physics: false); Engine.Frame(); }
        Assert.Equal(steady, Find("Cube").eulerAngles.y, 3);
    }

    [Fact]
    public void CubeFoldsItsAngle()
    {
        // An x turn of 350 should read back folded as -10.
        Find("Cube").rotation = Quaternion.Euler(350, 0, 0);
        Play("frames 1");
        Assert.Equal(-10, GameObject.Find("Cube").GetComponent<CubeScript>()._Angx, 2);
    }

    [Fact]
    public void SteeringSnapsWithinATenthOfADegree()
    {
        Car.SteerAngleRotateSpeed = 1;
        Car.SteerAngle = 0.05f;
        Play("frames 1");
        Assert.Equal(0, Car.SteerAngle);
        Car.SteerAngle = 0.2f;
        Play("frames 1");
        // 0.05 lies within a tenth of a degree and snaps to 0; 0.2 does not, and 0.18 equals 0.2
        // minus speed 1 times the 0.02 deltaTime.
        Assert.Equal(0.18f, Car.SteerAngle, 3);
    }
}
