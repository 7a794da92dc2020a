/*
 * Checks the on and off timings that VLPTransmitter passes to its sender, using a recorder that
 * keeps the last sequence it was sent.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dallenor.LightProtocol;
using Dallenor.LightProtocol.Commands;
using Xunit;

namespace Dallenor.Tests
{
    public class VLPTransmitterTests
    {
        class Recorder : ILightDataSender
        {
            public List<int> Sequence;
            public Task SendAsync(List<int> sequence) { Sequence = sequence; return Task.CompletedTask; }
        }

        class Bytes : VLPCommand
        {
            public byte[] Data { get; set; }
        }

        [Fact]
        public async Task EachBitIsSentLeastSignificantFirstWithAnOffPeriodAfterIt()
        {
            var recorder = new Recorder();
            await new VLPTransmitter(recorder).Transmit(new List<VLPCommand> {
                new Bytes { Data = new byte[] { 0x03 } }, new Bytes { Data = new byte[] { 0x80 } } });

            // 0x03 sends bits 1, 1 and then six 0s, and 0x80 sends seven 0s and then a 1. Each set
            // bit gives 140, each clear bit gives 40, and every bit is followed by 40.
            Assert.Equal(new[] {
                140, 40, 140, 40, 40, 40, 40, 40, 40, 40, 40, 40, 40, 40, 40, 40,
                40, 40, 40, 40, 40, 40, 40, 40, 40, 40, 40, 40, 40, 40, 140, 40 }, recorder.Sequence);
        }
    }
}
