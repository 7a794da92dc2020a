using System.Collections.Generic;
using System.Linq;
using Dallenor.Extensions;
using Dallenor.LightProtocol;
using Dallenor.LightProtocol.Commands;
using Dallenor.Models;
using Xunit;

namespace Dallenor.Tests
{
    public class LightCommandTests
    {
        static byte[] Bytes(List<VLPCommand> commands) => commands.SelectMany(c => c.Data).ToArray();

        [Fact]
        public void CommandsGoOutAsSyncThenPinThenPayload()
        {
            // Sync 55; unlock F0 0F + PIN 1234 (04 D2); then a group header F2 0D 05 FA with trim
            // high 9, trim low 8, test mode enable, photocell mode and automatic calibration.
            var profile = new Profile { Pin = "1234", TrimHigh = 90, TrimLow = 20, TestMode = TestMode.Enable,
                PhotoCellMode = PhotoCellMode.OnOffPlusAdc, CalibrationMode = CalibrationMode.Auto };
            Assert.Equal(new byte[] { 0x55, 0xF0, 0x0F, 0x04, 0xD2, 0xF2, 0x0D, 0x05, 0xFA,
                0x09, 0xF6, 0x09, 0xF6, 0x08, 0xF7, 0x02, 0xFD, 0x02, 0xFD, 0x00, 0xFF,
                0x06, 0xF9, 0x01, 0xFE, 0x00, 0xFF, 0x01, 0xFE }, Bytes(CommandGenerator.GenerateVLPCommands(profile)));

            // One setting is sent bare; a PIN with no settings locks.
            Assert.Equal(new byte[] { 0x55, 0x09, 0xF6, 0x05, 0xFA }, Bytes(CommandGenerator.GenerateVLPCommands(new Profile { TrimHigh = 50 })));
            Assert.Equal(new byte[] { 0x55, 0xF1, 0x0E, 0x10, 0xE1 }, Bytes(CommandGenerator.GenerateVLPCommands(new Profile { Pin = "4321" })));
            Assert.Equal(new byte[] { 0x55, 0xF0, 0x0F, 0x04, 0xD2, 0x00, 0xFF, 0x00, 0xFF }, Bytes(CommandGenerator.GenerateVLPCurtsyCommand("1234")));
            Assert.Equal(new byte[] { 0x55, 0x00, 0xFF, 0x02, 0xFD }, Bytes(CommandGenerator.GenerateVLPFactoryReset(null)));
        }

        [Theory]
        [InlineData(30, 1)]
        [InlineData(25, -3)]
        [InlineData(50, -1)]
        [InlineData(5, -5)]
        public void BinarySearchFindsOrGivesTheInsertionPoint(int sought, int expected)
        {
            // Sorted strongest first, as the fixture rows are.
            IList<int> list = new List<int> { 40, 30, 20, 10 };
            Assert.Equal(expected, list.BinarySearch(v => sought < v ? -1 : sought > v ? 1 : 0));
        }
    }
}
