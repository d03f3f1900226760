/*
 * Small extension helpers: timed reads from channels, draining of queues and channels,
 * string-to-number parsing with optional warnings, hex digit conversion, and bounds-checked
 * indexing. The timed helpers check once, then poll with Task.Delay(1) until the time limit
 * passes. On timeout they return a failure value instead of throwing.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading.Channels;
using System.Timers;
namespace SelleLin {
#pragma warning disable IDE0130
public static class X_util {
	/// <summary>
	/// Peeks without removing the item. On timeout it returns (false, default).
	/// </summary>
	public static async Task<(bool,T)> X_TryPeek<T>(this ChannelReader<T> reader, int mSec = 500) {
		if(reader.TryPeek(out T? res)) { return (true, res); }
		Stopwatch sw = Stopwatch.StartNew();
		while(sw.ElapsedMilliseconds < mSec) {
			if(reader.TryPeek(out res)) { return (true, res); }
			await Task.Delay(1);
		}	return (false, default(T)!);
	}
	public static int X_toInt(this string s, string warning="", int def = 0, int min = int.MinValue, int max = int.MaxValue) {
		bool err = Util.strToInt(out int rval, s, def, min, max);
		if(!err && warning != "") { MessageBox.Show(warning); }
		return rval;
	}
	public static double X_toDbl(this string s, string warning="", double def = 0, double min = double.MinValue, double max = double.MaxValue) {
		bool err = Util.strToDbl(out double rval, s, def, min, max);
		if(!err && warning != "") { MessageBox.Show(warning); }
		return rval;
	}
	/// <summary>
	/// Maps ASCII hex digit bytes to their value, e.g. 'c' (99) gives 99 - 97 + 10 = 12. Any other
	/// byte gives 0, the same as '0'.
	/// </summary>
	public static int X_HexToInt(this byte b) {
		if(b >= 48 && b <= 57) { return b - 48; }
		if(b >= 97 && b <= 102) { return b - 97 + 10; }
		if(b >= 65 && b <= 70) { return b - 65 + 10; }
		return 0;
	}
	/// <summary>
	/// Removes the oldest items until at most maxSize remain, e.g. 10 items with maxSize 3 loses 7.
	/// The default empties the queue, and a failed dequeue ends the loop early.
	/// </summary>
	public static void X_Clear<T>(this ConcurrentQueue<T> queue, int maxSize = 0) {
		while(queue.Count > maxSize && queue.TryDequeue(out _));
	}
	/// <summary>
	/// Removes the item it returns. A timeout returns string.Empty, which looks the same as reading
	/// an empty message.
	/// </summary>
	public static async Task<string> X_dqTimed(this Channel<string> queue, int timeout=1000) {
		if(queue.Reader.TryRead(out string? rval)) { return rval; }
		Stopwatch sw = Stopwatch.StartNew();
		while(sw.ElapsedMilliseconds <= timeout) { 
			if(queue.Reader.TryRead(out rval)) { return rval; }
			await Task.Delay(1);
		}	return string.Empty;
	}
	/// <summary>
	/// Drains only what is readable right now, and always returns true.
	/// </summary>
	public static bool X_Clear(this Channel<string> queue) { 
		while(queue.Reader.TryRead(out _));
		return true; 
	}
	public static bool X_DisplayLoop_toInt(this TextBox txt, E_Key eKV) {
		if(txt.Focused) { return false;}
		return true;
	}
	public static bool X_DisplayLoop_toInt(this NumericUpDown nud, E_Key eKV, int ch=0) {
		if(nud.Focused) { return false;}
		return true;
	}
	/// <summary>
	/// Returns defaultValue for a null list or an index outside 0..Count-1.
	/// </summary>
	public static string X_SafeGet(this List<string> lst, int index, string defaultValue = "") {
		if (lst != null && index >= 0 && index < lst.Count) {
			return lst[index];
		} else {
			return defaultValue;
		}
	}
	/// <summary>
	/// An index out of range returns def; the array itself must not be null.
	/// </summary>
	public static T X_Index<T>(this T[] sourceA, int index, T def) {
		if(index < 0  || index >= sourceA.Length) { return def; }
		return sourceA[index];
	}
	public static T X_Index<T>(this List<T> sourceA, int index, T def) {
		if(index < 0  || index >= sourceA.Count) { return def; }
		return sourceA[index];
	}
    }
}
