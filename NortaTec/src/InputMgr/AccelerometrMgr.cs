/*
 * A lazily created singleton wrapping the device accelerometer: the private constructor subscribes
 * to the sensor's ReadingChanged event, and each event copies X, Y and Z into the public
 * accelReading. startReading records in accelActive whether the sensor actually started, and
 * stopReading uses that to skip a sensor that never did. The IMgr update, input and Init hooks do
 * nothing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Devices.Sensors;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;

namespace NortaTec.InputMgr {
    class AccelerometrMgr: IMgr {
        /// <summary>
        /// volatile so the unlocked null check in Instance sees an instance published by another
        /// thread.
        /// </summary>
        private static volatile AccelerometrMgr instance;
        private static object syncRoot = new Object();

        private Accelerometer accelSensor;
        public Vector3 accelReading = new Vector3();
        private bool accelActive;

        private AccelerometrMgr () {
            accelSensor = new Accelerometer();

            accelSensor.ReadingChanged += new EventHandler<AccelerometerReadingEventArgs>(AccelerometerReadingChanged);
        }
        public static AccelerometrMgr Instance {
            get {
                // Double-checked locking: the outer check skips the lock once the instance exists;
                // the inner one stops two threads that both saw null from creating two managers.
                if (instance == null) {
                    lock (syncRoot) {
                        if (instance == null)
                            instance = new AccelerometrMgr();
                    }
                }

                return instance;
            }
        }
        public void onUpdate(GameTime gameTime) {
        }

        public void onHandleInput(Microsoft.Xna.Framework.GameTime gameTime) {
        }

        public void Init() {
        }

        public void AccelerometerReadingChanged(object sender, AccelerometerReadingEventArgs e) {
            // Update accelerometer here.

            accelReading.X = (float)e.X;
            accelReading.Y = (float)e.Y;
            accelReading.Z = (float)e.Z;

        }

        public void startReading() {
            try {
                accelSensor.Start();
                accelActive = true;
            } catch (AccelerometerFailedException) {
                accelActive = false;
            } catch (UnauthorizedAccessException) {
                accelActive = false;
            }
        }

        public void stopReading() {
            // Stop is called only if Start succeeded, and a failure while stopping is ignored.
            if (accelActive == true) {
                try {
                    accelSensor.Stop();
                } catch (AccelerometerFailedException) {
                }
            }
        }

    }
}
