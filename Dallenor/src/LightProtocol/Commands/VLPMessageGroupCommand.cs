using System.Collections.Generic;

namespace Dallenor.LightProtocol.Commands
{
    /// <summary>
    /// Sends two or more commands as one message: a header of the code 0xF2, its complement, the
    /// number of commands and its complement, then each command's bytes in the order added.
    /// </summary>
    public class VLPMessageGroupCommand : VLPCommand
    {
        readonly List<VLPCommand> commands = new List<VLPCommand>();

        public void AddCommandToGroup(VLPCommand command)
        {
            commands.Add(command);
        }

        public byte[] Data
        {
            get
            {
                var data = new List<byte> { 0xF2, 0x0D, (byte)commands.Count, (byte)~commands.Count };
                foreach (var command in commands)
                {
                    data.AddRange(command.Data);
                }
                return data.ToArray();
            }
        }
    }
}
