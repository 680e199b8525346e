/*
 * Carries a spin's bet, total win and machine data as a payload whose properties are set only in
 * the constructor.
 */
using ProtocolBuffers.Data;

namespace Assets.Scripts.MessengerPayloads
{
	public class SpinStartPayload
	{
	    public SpinStartPayload(int currentBet, long totalWin, MachineData machineData)
	    {
	        CurrentBet = currentBet;
	        TotalWin = totalWin;
	        MachineData = machineData;
	    }

    	public int CurrentBet { get; private set; }
        public long TotalWin { get; private set; }
        public MachineData MachineData { get; private set; }
	}
}
