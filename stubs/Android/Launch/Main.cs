// Stand-in for the device's launcher, compiled into the Android head: it starts the head's
// MainLauncher activity on the stand-in device (stubs/Android) and keeps it running.
static class DeviceLauncher
{
    static void Main() => Android.StandIn.AndroidDevice.Main(typeof(DeviceLauncher).Assembly);
}
