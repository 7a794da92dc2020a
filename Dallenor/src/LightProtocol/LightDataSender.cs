/*
 * Sends a light pattern by switching the camera flash. The sequence is read in pairs of
 * milliseconds: time on, then time off. SendAsync runs on the thread pool and times each step with
 * a busy-wait on a Stopwatch. Before each switch it checks that the camera is still open, and
 * throws CameraClosedException if not.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Dallenor.Camera;
using Dallenor.Exceptions;

namespace Dallenor.LightProtocol {
    public class LightDataSender : ILightDataSender {
        readonly CameraHelper camera;
        readonly Stopwatch waitWatch = new Stopwatch();

        public LightDataSender(CameraHelper camera) {
            this.camera = camera;
        }

        /// <summary>
        /// Spins the thread until the Stopwatch passes ms. Zero or negative durations return at
        /// once.
        /// </summary>
        void waitMs (int ms) {
            if (ms > 0) {
                waitWatch.Reset();
                waitWatch.Start();
                do {
                    
                } while (waitWatch.ElapsedMilliseconds < ms);
                waitWatch.Stop();
            }
        }

        public Task SendAsync (List<int> sequence) {
            return Task.Run(() => {
                // Steps two entries at a time and stops at Count-1, so a trailing unpaired entry
                // is never used.
                for (int i = 0; i < sequence.Count-1; i += 2) {
                    if(!camera.IsOpened) {
                        throw new CameraClosedException();
                    }
                    camera.TurnFlashLightOn();
                   waitMs(sequence[i]);
                    if(!camera.IsOpened) {
                        throw new CameraClosedException();
                    }
                    camera.TurnFlashLightOff ();
                    waitMs(sequence[i + 1]);
                }
            });
        }
    }
}
