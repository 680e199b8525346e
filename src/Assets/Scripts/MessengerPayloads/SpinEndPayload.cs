/*
 * Carries the machine data of a finished spin as a payload that is read-only once built.
 */
using ProtocolBuffers.Data;

namespace Assets.Scripts.MessengerPayloads
{
	public class SpinEndPayload
	{
        public SpinEndPayload(MachineData machineData)
        {
            MachineData = machineData;
        }

        public MachineData MachineData { get; private set; }
	}
}
