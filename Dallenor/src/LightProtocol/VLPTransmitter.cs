/*
 * Encodes VLP commands as flash timings. Each byte of each command's Data becomes eight on/off
 * pairs, least significant bit first, and the whole list goes to the ILightDataSender in one call.
 * The pairs match the on/off order that LightDataSender reads.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dallenor.LightProtocol.Commands;

namespace Dallenor.LightProtocol{
    public class VLPTransmitter {
        const int LOW_BIT_DURATION_MS = 40;
		const int HIGH_BIT_DURATION_MS = 140;
		const int OFF_PERIOD_DURATION_MS = 40;

        const int BITS_PER_BYTE = 8;

        readonly ILightDataSender lightDataSender;

        public VLPTransmitter (ILightDataSender lightDataSender) {
            this.lightDataSender = lightDataSender;
        }

        public Task Transmit (List<VLPCommand> commands) {
            var sequence = new List<int>();
            foreach (var command in commands) {
                foreach (var segment in command.Data) {
                    FillBits(segment, sequence);
                }
            }
            return lightDataSender.SendAsync (sequence);
        }
        
        /// <summary>
        /// Each bit adds two entries: on for 140 ms if set or 40 ms if clear, then off for 40 ms.
        /// For example, 0x05 yields bits 1,0,1,0,0,0,0,0 → [140,40,40,40,140,40,…]. That byte lasts
        /// 2×180 + 6×80 = 840 ms.
        /// </summary>
        static void FillBits (byte segment, List<int> lightSequence) {
            for (var j = 0; j < BITS_PER_BYTE; j++) {
                if ((segment & 1) == 1) {
                    lightSequence.Add (HIGH_BIT_DURATION_MS);
                } else {
                    lightSequence.Add (LOW_BIT_DURATION_MS);
                }
                lightSequence.Add (OFF_PERIOD_DURATION_MS);
                segment >>= 1;
            }
        }
    }
}
