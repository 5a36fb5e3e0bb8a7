/*
 * Checks native math routines and a version export through P/Invoke against managed System.Math
 * results, plus one smoke test on the LAC class. Each math test builds a four-element input array
 * and a result array of the same length, lets the native function fill the results, then compares
 * them element by element against Math within an absolute tolerance. The Reps tests call those
 * single tests in a loop to run the native code many times, and the nested fixture works on its
 * own LAC instance.
 */
using JBLLAC;
using System;
using System.Reflection;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using NUnit;
using NUnit.Framework;


namespace UnitTestsCS
{
    [TestFixture]
    public class UnitTest1
    {

        [TestFixture]
        public class UnitTestLAC
        {
            private readonly LAC _lac;

            public UnitTestLAC()
            {
                // The constructor runs once per fixture instance, so the single test below works
                // on this LAC built with the "PM" argument.
                _lac = new LAC("PM");
            }

            [Test]
            public void BgWorkerUnitTest()
            {
                // Calls the DoWork handler directly with a null sender and a null argument; the
                // test passes as long as no exception escapes.
                _lac.bgWorkerFR_DoWork(null, new DoWorkEventArgs(null));
            }

        }



        [DllImport("LACprima.dll")]
        static extern long GetVersionDLL();

        /// <summary>
        /// Each native routine reads its input from x and writes into the caller-allocated results;
        /// blittable float arrays are pinned and passed as pointers, so the native writes land in
        /// the managed array.
        /// </summary>
        [DllImport("UnitTestsCPP.dll")]
        static extern void tsin_ps(float[] results, float[] x);

        [DllImport("UnitTestsCPP.dll")]
        static extern void tcos_ps(float[] results, float[] x);

        [DllImport("UnitTestsCPP.dll")]
        static extern void tlog_ps(float[] results, float[] x);

        [DllImport("UnitTestsCPP.dll")]
        static extern void tpow_ps(float[] results, float[] x);

        [DllImport("UnitTestsCPP.dll")]
        static extern void tpow10_ps(float[] results, float[] x);

        public string CurrentPath1 // get the application path
        {
            get { return System.Windows.Forms.Application.StartupPath + "\\"; }
        }

        public string CurrentPath2 // get the executable path
        {
            get { return System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\"; }
        }

        public string CurrentPath3
        {
            get 
            {
                return string.Empty; // we deploy the library to the test suite, so use the current path
            }
        }

        public string DllName
        {
            get { return CurrentPath3 + "UnitTestsCPP.dll"; }
        }

        [OneTimeSetUp]
        public void Init()
        {
        }

        [OneTimeTearDown]
        public  void Cleanup()
        {
        }

        [Test]
        public void tGetVersionDLL()
        {
            long vers = GetVersionDLL();
            // Passes only when the native export returns exactly 900000.
            Assert.AreEqual(900000, vers);
        }

        [Test]
        public void Sin()
        {

            float[] angle = { 0, (float)Math.PI / 4, (float)Math.PI / 2, -(float)Math.PI / 4 };
            float[] results;
            results = new float[angle.Length];
            Assert.AreEqual(4, angle.Length);
            tsin_ps(results, angle);

            List<float> s1 = angle.ToList().Select(f => (float)Math.Sin(f)).ToList();

            Assert.AreEqual(4, results.Length);
            for (int i = 0; i < results.Length; i++)
            {
                float rms = Math.Abs(results[i] - s1[i]);
                // The argument order makes the check tolerance >= difference; for example,
                // sin(pi/4) is about 0.7071, so any native value from 0.7061 to 0.7081 passes.
                Assert.GreaterOrEqual(1e-3f, rms);
            }
        }

        [Test]
        public void Cos()
        {

            float[] angle = { 0, (float)Math.PI / 4, (float)Math.PI / 2, -(float)Math.PI / 4 };
            float[] results;
            results = new float[angle.Length];
            Assert.AreEqual(4, angle.Length);
            tcos_ps(results, angle);

            List<float> s1 = angle.ToList().Select(f => (float)Math.Cos(f)).ToList();

            Assert.AreEqual(4, results.Length);
            for (int i = 0; i < results.Length; i++)
            {
                float rms = Math.Abs(results[i] - s1[i]);
                Assert.GreaterOrEqual(0.001f, rms);
            }
        }

        [Test]
        public void Pow()
        {

            float[] angle = { 0, 0.5f, -0.5f, 2.5f };
            float[] results;
            results = new float[angle.Length];
            Assert.AreEqual(4, angle.Length);
            tpow_ps(results, angle);

            // Expected values are 10 raised to each input; for example, 2.5 gives about 316.23,
            // and because the 0.05 bound is absolute, that element allows only a very small
            // relative error.
            List<float> s1 = angle.ToList().Select(f => (float)Math.Pow(10, f)).ToList();

            Assert.AreEqual(4, results.Length);
            for (int i = 0; i < results.Length; i++)
            {
                float rms = Math.Abs(results[i] - s1[i]);
                Assert.GreaterOrEqual(0.05f, rms);
            }
        }

        [Test]
        public void Pow10()
        {

            float[] angle = { 0, 0.5f, -0.5f, 2.5f };
            float[] results;
            results = new float[angle.Length];
            Assert.AreEqual(4, angle.Length);
            tpow10_ps(results, angle);

            List<float> s1 = angle.ToList().Select(f => (float)Math.Pow(10, f)).ToList();

            Assert.AreEqual(4, results.Length);
            for (int i = 0; i < results.Length; i++)
            {
                float rms = Math.Abs(results[i] - s1[i]);
                Assert.GreaterOrEqual(0.05f, rms);
            }
        }

        [Test]
        public void Log()
        {

            // Inputs start at 1, so the first expected value is ln 1 = 0 and every expected value
            // is finite.
            float[] angle = { 1, 2, 3, 4 };
            float[] results;
            results = new float[angle.Length];
            Assert.AreEqual(4, angle.Length);
            tlog_ps(results, angle);

            List<float> s1 = angle.ToList().Select(f => (float)Math.Log(f)).ToList();

            Assert.AreEqual(4, results.Length);
            for (int i = 0; i < results.Length; i++)
            {
                float rms = Math.Abs(results[i] - s1[i]);
                // When the bound is exceeded, the message reports the index, the native value and
                // the expected value.
                Assert.GreaterOrEqual(0.001f, rms, i + ":" + results[i] + "," + s1[i]);
            }
        }

        /// <summary>
        /// Shared repeat count for the Reps tests; each pass reruns a whole single test, including
        /// its asserts, so the first failing repetition ends the loop.
        /// </summary>
        int reps = 1000; // can be 10,000
        [Test]
        public void SinReps()
        {
            for (int i = 0; i < reps; i++)
            {
                Sin();
            }
        }

        [Test]
        public void CosReps()
        {
            for (int i = 0; i < reps; i++)
            {
                Cos();
            }
        }

        [Test]
        public void LogReps()
        {
            for (int i = 0; i < reps; i++)
            {
                Log();
            }
        }

        [Test]
        public void Pow10Reps()
        {
            for (int i = 0; i < reps; i++)
            {
                Pow10();
            }
        }



    }
}
