/*
 * Holds a fixed table of named calibration models and turns a model name into calibration
 * distances. Each model has a near distance and count, and an optional far distance and count, in
 * mI units. cmbLoad fills a combo box with the Model objects, and their ToString shows the name.
 * The two lookups take that name and match it exactly against the table; the first match wins.
 */
namespace SelleLin {
public class CalRange {
	public class Model {
		public string Name { get; set; } = "none";
		public clsUOM.DistUOM near { get; set; }
		public int nearCnt { get; set; }
		public clsUOM.DistUOM far { get; set; }
		public int farCnt { get; set; }
		public Model(string name, clsUOM.DistUOM near, int nearCnt, clsUOM.DistUOM far, int farCnt) {
			this.Name = name;
			this.near = near; this.nearCnt = nearCnt;
			this.far = far;	this.farCnt = farCnt;
		}
		/// <summary>
		/// Short form in mI. Leaving far and farCnt at 0 gives a near-only model, as in the RC19 to
		/// RC171 rows.
		/// </summary>
		public Model(string name, double near, int nearCnt, double far=0, int farCnt=0) {
			this.Name = name;
			this.near = new clsUOM.DistUOM(near, clsUOM.E_UOM.mI); this.nearCnt = nearCnt;
			this.far = new clsUOM.DistUOM(far, clsUOM.E_UOM.mI);	this.farCnt = farCnt;
		}
		public override string ToString() => Name;
	}
	public static Model[] ModelA = {
		new Model("RC19", 30, 61),
		new Model("RC20", 65, 61),
		new Model("RC25", 30, 61),
		new Model("RC31", 40, 61),
		new Model("RC32", 80, 61),
		new Model("RC33", 125, 61),
		new Model("RC59", 80, 61),
		new Model("RC60", 160, 61),
		new Model("RC61", 200, 61),
		new Model("RC100", 200, 61),
		new Model("RC125", 350, 61),
		new Model("RC171", 500, 61),
		new Model("RC225", 100, 10,  1000, 51),
		new Model("RC290", 160, 10,  1600, 51),
		new Model("D6", 	10, 51, 40, 40),
		new Model("D12", 	12, 51, 80, 40),
		new Model("D20", 	6,  51, 50, 40),
		new Model("D21", 	12, 51, 80, 40),
		new Model("D47", 	15, 51, 200, 40),
		new Model("D63", 	12, 51, 120, 40),
		new Model("D64", 	25, 51, 240, 40),
		new Model("D100", 	20, 51, 400, 40),
		new Model("D125", 	20, 51, 600, 40),
		new Model("D169", 	25, 51, 800, 40),
		new Model("D170", 	45, 51, 1200, 40),
		new Model("D171", 	400, 51, 2000, 40),
		new Model("D240", 	600, 51, 3000, 40)
	};
	public static void cmbLoad(ComboBox cmb) {
		cmb.Items.Clear();
		cmb.Items.AddRange(ModelA);
		cmb.SelectedIndex = 0;
	}
	public static clsUOM.DistUOM getCalTblDist(string model) {
		Model? entry = ModelA.FirstOrDefault(x => x.Name == model);
		// An unknown name gives a zero distance in mI. Otherwise the result is whichever of near
		// and far DistUOM's > operator ranks higher, e.g. far 1000 for RC225.
		return entry == null ? new clsUOM.DistUOM(0, clsUOM.E_UOM.mI) : entry.near > entry.far ? entry.near : entry.far;
	}
	public static clsUOM.DistUOM[] getCalTbl(string model) {
		Model? entry = ModelA.FirstOrDefault(x => x.Name == model);
		List<clsUOM.DistUOM> rval = new List<clsUOM.DistUOM>();
		if(entry == null) { return rval.ToArray(); }
		// The near points come from Util.calArrayUOM, and the near-to-far points are appended
		// after them. For example, RC225 passes (100, 10) and then (100, 1000, 51, ...). An
		// unknown name has already returned an empty array.
		rval = Util.calArrayUOM(entry.near, entry.nearCnt);
		List<clsUOM.DistUOM> rval2 = Util.calArrayUOM(entry.near, entry.far, entry.farCnt, true, false, true);
		rval.AddRange(rval2);
		return rval.ToArray();
	}
}
}
