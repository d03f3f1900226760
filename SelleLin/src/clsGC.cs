/*
 * Opens a clsCom connection, checks that the device answers "/idn", and reads averaged num and den
 * values from "/test ND" replies. Init must succeed before getND, which refuses to query unless
 * the link is open. Finish shows any non-empty message and closes the link only when rcode is
 * false.
 */
namespace SelleLin {
#pragma warning disable IDE0130
public class clsGC {
	public clsCom Com { get; set; } = new clsCom();
	public async Task<bool> Init(ComboBox cmb) { 
		clsComConnect? cc = ComUtil.cmbRead(cmb); if(cc == null) { return false; }
		return await this.Init(cc);
	}
	public async Task<bool> Init(clsComConnect? comCon =null) {
		// Any existing link is closed first, so calling Init again reopens the connection, with
		// new settings if comCon is given.
		await Com.Close();
		if(comCon != null) { Com.Connect = comCon; }
		if(!await Com.Open()) { return await Finish("GC Open Fail", false); }
		// Tries the identity exchange twice, each time with timeout 1500 for a reply matching
		// "idn", before failing and closing.
		if(!(await Com.SendExpect("/idn\n", "idn", 1500)).ok) {
			if(!(await Com.SendExpect("/idn\n", "idn", 1500)).ok) {
				return await Finish("GC IDN Fail", false);
			}
		}
		Com.RXclear();
		// Clears received data and does one /test ND exchange whose reply is discarded.
		Com.WriteLn("/test ND"); await Com.ReadLn(1500);
		return await Finish("", true);
	}
	async Task<bool> Finish(string msg="", bool rcode = true) { 
		if (msg != "") { MessageBox.Show(msg); }
		if (!rcode) { await Com.Close(); }
		return rcode;
	}
	public async Task<(int, int)> getND(int avg=1) {
		int num = 0; int den = 0;
		if(avg < 1) { avg = 1; }
		if (Com.openState != clsCom.E_OpenState.Open) { await Finish("GC not open"); return (num, den); }
		for(int i=0; i < avg; i++) {
			Com.WriteLn("/test ND");
			List<string> strA = Util.lineSplit(await Com.ReadLn(1500)); 
			num += Util.keyToValInt("num", strA, 0, false);
			den += Util.keyToValInt("den", strA, 0, false);
		}
		// The sums are divided as integers, e.g. num replies 10, 11 and 13 with avg 3 give 34 / 3
		// = 11.
		num = num / avg; den = den / avg;
		await Finish();
		return (num, den);
	}
    }
}
