using System;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// Keys of the built-in function processors: an execution context holds one processor
    /// instance per key and slot.
    /// </summary>
    internal static class BuiltInProcessorUniqueIdentifiers
    {
        /// <summary>
        /// These values are the keys under which BuiltInProcessorsInitializer registers each
        /// processor. Changing one gives a different key, so anything that looks a processor up by
        /// the old value no longer finds it. Several keys share one processor type:
        /// DigitalFilter1–3, the MedianFilter variants, the Uw variants of the lap and session mean
        /// and standard deviation, and LapBestFit with the linear-regression keys. Each of these is
        /// still registered under its own key.
        /// </summary>
        public static readonly Guid BiLinearInterpolate = new Guid("39da8a28-a0b0-5473-bba9-5298bc638c61");
        public static readonly Guid CumulativeLapMax = new Guid("6b6170a3-b54a-561a-b826-b37981ebe6ea");
        public static readonly Guid CumulativeLapMean = new Guid("af021b60-050e-59f5-bcef-bbd5ac435610");
        public static readonly Guid CumulativeLapMin = new Guid("65bd8bcd-3e6d-5a6f-adc3-7734edc555fb");
        public static readonly Guid CumulativeLapStdDev = new Guid("84a3534f-01a8-5f21-8557-4c28b7c0c637");
        public static readonly Guid CurrentLapNumber = new Guid("d76190cd-91dd-57be-8f2d-2dd919fd07aa");
        public static readonly Guid Derivative = new Guid("69ebea20-398b-5b2a-840d-7e76cc6505ec");
        public static readonly Guid DigitalFilter1 = new Guid("1cf8edc3-fb1a-51b2-9e51-c51884ce9160");
        public static readonly Guid DigitalFilter2 = new Guid("3808e063-7eac-54c6-80f3-932931cc813e");
        public static readonly Guid DigitalFilter3 = new Guid("a92e8c89-401d-59b2-9f49-3d4cb68b29af");
        public static readonly Guid DistanceIntoLap = new Guid("d05cfa64-4399-5295-a66a-3077f027184e");
        public static readonly Guid HighPassFilter = new Guid("88c263e0-d2b6-5e46-a014-8975e4913cce");
        public static readonly Guid IndexBySample = new Guid("85029dbe-eb18-56f1-bb65-42da616dd514");
        public static readonly Guid IndexByTime = new Guid("c3c94f40-f6a5-5784-b36e-71f0f86bcf78");
        public static readonly Guid Integral = new Guid("8bf5b524-527a-559b-91be-3bcd24f88dfc");
        public static readonly Guid IsInError = new Guid("a54faaf7-3a26-5f9e-beb5-79f75ae74834");
        public static readonly Guid LapBestFit = new Guid("603f8ef0-2ce4-5f59-9683-5426ccdcdfbc");
        public static readonly Guid LapMax = new Guid("1bb94916-19f6-52ff-b441-b433a4f70da7");
        public static readonly Guid LapMean = new Guid("8b48f136-755d-5b37-b7ed-c3ed945497e2");
        public static readonly Guid LapMin = new Guid("4a3dcda9-be0f-5cc2-9203-e690a8fb1440");
        public static readonly Guid LapStdDev = new Guid("f60059f2-62a6-509a-9334-29d05f8424f8");
        public static readonly Guid LapTime = new Guid("54e32aea-4a9f-592e-9594-3d876d756de8");
        public static readonly Guid LinearInterpolate = new Guid("262a60e5-d6d7-519a-80e6-577f94f57e47");
        public static readonly Guid LinearRegressionOffset = new Guid("5f3d12a1-0a84-5cf0-a731-e1bc126e642a");
        public static readonly Guid LinearRegressionSlope = new Guid("cd30c8ea-4d7a-5bfe-a8d7-eb1c3e803f0b");
        /// <summary>
        /// Registered with the Filter entry point, not one named LowPassFilter.
        /// </summary>
        public static readonly Guid LowPassFilter = new Guid("cde04d7c-4227-5681-b89b-8964a66cbed8");
        public static readonly Guid MedianFilter = new Guid("a41aa7c9-2119-578e-a6d0-00d1baaadee4");
        public static readonly Guid MedianFilter17 = new Guid("c2f48efc-14b6-5d63-9f01-d0d693eb4380");
        public static readonly Guid MedianFilter25 = new Guid("92c4a015-8e4f-5320-93bd-ea152fe1bbd0");
        public static readonly Guid MedianFilter9 = new Guid("76735cae-1f3c-5759-bc64-722d1f357068");
        public static readonly Guid MovingAverage = new Guid("9e33138d-3d01-5f30-adb0-427f89c02691");
        public static readonly Guid PhaseCompFilter = new Guid("f3540939-2109-51d8-a9f0-6e14821dee20");
        public static readonly Guid SamplesMax = new Guid("5490dc1a-afe0-5c4d-b5ac-37f3d88ddf99");
        public static readonly Guid SamplesMin = new Guid("f9f89092-cf30-5f71-8b0d-2fc049c1a4a3");
        public static readonly Guid SamplesPerSec = new Guid("67ddc4c6-a5a8-5309-ad0e-03afe2d78fda");
        public static readonly Guid SessionMax = new Guid("65c1a3dc-3d65-5421-b0f2-63bf4711da9f");
        public static readonly Guid SessionMean = new Guid("f29a9e6e-041e-563e-b4be-5631c9e508fe");
        public static readonly Guid SessionMin = new Guid("384b5bd4-9e24-57d5-9cd9-900003b22186");
        public static readonly Guid SessionStdDev = new Guid("81be6f85-4b82-5197-9792-db4290e5e02d");
        public static readonly Guid SetEvent = new Guid("d4832ab8-30ec-549d-8395-fbab12081c6c");
        public static readonly Guid SetLap = new Guid("7931794e-3fdc-57cd-b85a-063bc895fabb");
        public static readonly Guid TimeOfDay = new Guid("be24263a-478b-5d9f-9b4f-8462b916af52");
        public static readonly Guid UwLapMean = new Guid("db90f444-fcc2-5c8a-a860-b67fa859e5ff");
        public static readonly Guid UwLapStdDev = new Guid("9c66b139-b762-5914-975d-d0bc7b095ff2");
        public static readonly Guid UwSessionMean = new Guid("a41a63aa-fb6e-5b1f-ba83-92773eb00642");
        public static readonly Guid UwSessionStdDev = new Guid("d379e703-7637-5bb5-b2d2-ad88d3fbaba7");
        public static readonly Guid WriteToLog = new Guid("8936b3ba-33a8-5fb1-af3b-10fe6cfc00f3");
    }
}
