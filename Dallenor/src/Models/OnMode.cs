/*
 * Pairs an on-mode's id and protocol value with its display text, which ToString returns.
 */
namespace Dallenor.Models
{
    public class OnMode
    {
        public int Id { get; }
        public int ProtocolValue { get; }

        private string translation;

		public OnMode(int id, int protocolValue, string translation)
        {
            Id = id;

            ProtocolValue = protocolValue;

            this.translation = translation;
        }

		public override string ToString()
		{
			return translation;
		}
    }
}
