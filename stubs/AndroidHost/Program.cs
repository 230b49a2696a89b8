// Stand-in for Android's part of starting the app: it creates the MainLauncher activity and runs
// OnCreate, OnStart and OnResume; on Enter or end of input, OnPause and OnStop, and exits.
using System;
using Android.App;
using PELTEVAN.Droid;

var activity = new MainActivity();
Instrumentation.RunOnMainSync(() =>
{
	Instrumentation.CallActivityOnCreate(activity, null);
	Instrumentation.CallActivityOnStart(activity);
	Instrumentation.CallActivityOnResume(activity);
});
Console.ReadLine();
Instrumentation.CallActivityOnPause(activity);
Instrumentation.CallActivityOnStop(activity);
