/*
 * Binds WinForms controls to device settings and live readings through the key and channel encoded
 * in each control's name. init collects the named controls from a container and a global control,
 * copies the setting attributes of each control's key, and fills the controls with the stored
 * values. updateUI is then called repeatedly with a clsDMS. It writes readings of target keys into
 * labels and progress bars, and marks writable settings present in the store. A second pass
 * enables the marked controls and blanks and disables all the others. updateFontSize raises the
 * resize event again on the controls that show measurements.
 */
namespace SelleLin
{


    public class clsUIlink
    {
        /// <summary>
        /// Only init fills this list, so init must run before updateUI does anything.
        /// </summary>
        private List<clsUIcntr> cntrList { get; set; } = new List<clsUIcntr>();

        /// <summary>
        /// One bound control, holding the attributes copied from its key's setting when init ran.
        /// </summary>
        public class clsUIcntr
        {
            public Control cntr { get; set; }

            public E_Key key { get; set; }
            /// <summary>
            /// 0 for keys not bound to a channel. Otherwise it counts from 1, so channel 1 reads
            /// chA[0].
            /// </summary>
            public int ch { get; set; }
            public bool RO { get; set; }
            public E_kVtype ValType { get; set; }
            /// <summary>
            /// True for keys whose values updateUI reads live from dms.Tui instead of from the
            /// stored settings.
            /// </summary>
            public bool Target { get; set; }
            /// <summary>
            /// Rewritten on each updateUI pass. The second pass uses it to decide between enabling
            /// and blanking the control.
            /// </summary>
            public bool set { get; set; }
    
            
        }

        public int updateUI(clsDMS dms)
        {

            foreach (clsUIcntr cnt in cntrList)
            {
                // Clearing the flag first means a control stays enabled only if this pass finds a
                // value for it.
                cnt.set = false;  //clear update flag

                //Data target
                if (cnt.Target)
                {
                    // Channels count from 1 and chA counts from 0.
                    int ind = cnt.ch - 1;

                    //Text labels
                    if (cnt.cntr is System.Windows.Forms.Label lbl)
                    {
                        // Distances are shown in the stored uom setting, with millimetres when
                        // none is stored.
                        clsUOM.E_UOM curuom = dms.C.getKVuom(E_Key.uom, clsUOM.E_UOM.mm);

                        if (cnt.key == E_Key.signal)
                        {
                            cnt.set = true;
                            // Shown with six decimals, so a value of 0.5 becomes "0.000000"-style
                            // text "0.500000".
                            lbl.X_Txt( dms.Tui.chA[ind].signal.ToString("#0.000000"));
                        }
                        if (cnt.key == E_Key.snr)
                        {
                            cnt.set = true;
                            lbl.X_Txt(dms.Tui.chA[ind].snr.ToString());
                        }

                        if (cnt.key == E_Key.distnC)
                        {
                            cnt.set = true;
                            lbl.X_Txt(dms.Tui.chA[ind].distnC.ToStr(curuom,8));
                        }
                        if (cnt.key == E_Key.distfC)
                        {
                            cnt.set = true;
                            lbl.X_Txt(dms.Tui.chA[ind].distfC.ToStr(curuom, 8));
                        }
                        if (cnt.key == E_Key.snrpC)
                        {
                            cnt.set = true;
                            lbl.X_Txt(dms.Tui.chA[ind].snrpC.ToString("#0.00"));
                        }

                        if (cnt.key == E_Key.distn)
                        {
                            cnt.set = true;
                            lbl.X_Txt(dms.Tui.chA[ind].distn.ToStr(curuom, 8));
                        }
                        if (cnt.key == E_Key.distf)
                        {
                            cnt.set = true;
                            lbl.X_Txt(dms.Tui.chA[ind].distf.ToStr(curuom, 8));
                        }
                        if (cnt.key == E_Key.snrp)
                        {
                            cnt.set = true;
                            lbl.X_Txt(dms.Tui.chA[ind].snrpC.ToString("#0.0"));
                        }
                        if (cnt.key == E_Key.snr100)
                        {
                            cnt.set = true;
                            // snr100 is shown rounded to a whole number.
                            lbl.X_Txt(dms.Tui.chA[ind].snr100.ToString("#0"));
                        }

                        if (cnt.key == E_Key.num)
                        {
                            cnt.set = true;
                            lbl.X_Txt(dms.Tui.chA[ind].num.ToString());
                        }
                        if (cnt.key == E_Key.den)
                        {
                            cnt.set = true;
                            lbl.X_Txt(dms.Tui.chA[ind].den.ToString());
                        }

                        // Temperature is a single device value, not one per channel.
                        if (cnt.key == E_Key.temp)
                        {
                            cnt.set = true;
                            lbl.X_Txt(dms.Tui.temp.ToString("#0.0"));
                        }
                    }

                    //Progress bars
                    if (cnt.cntr is ProgressBarX1 bar)
                    {
                        // Readings go into the bar through an int cast, which truncates: 42.9
                        // becomes 42.
                        if (cnt.key == E_Key.snr)
                        {
                            cnt.set = true;
                            bar.Value = dms.Tui.chA[ind].snr;
                        }
                        if (cnt.key == E_Key.snrp) {
                            cnt.set = true;
                            bar.Value = (int)dms.Tui.chA[ind].snrpC;
                        }
                        if (cnt.key == E_Key.snr100)
                        {
                            cnt.set = true;
                            bar.Value = (int)dms.Tui.chA[ind].snr100;
                        }

                        if (cnt.key == E_Key.temp)
                        {
                            cnt.set = true;
                            bar.Value = (int)dms.Tui.temp;
                        }
                    }

                }//end targets

                //All kV controls
                else
                {
                    // Read-only settings and settings missing from ccdKV for this (key, ch) are
                    // never marked. The second loop then blanks and disables them. Other writable
                    // settings keep the value init loaded.
                    if (!cnt.RO)
                    {
                        // Settings are stored under (key, channel) pairs, and a key without a
                        // channel is looked up with channel 0.
                        if (dms.C.ccdKV.ContainsKey((cnt.key, cnt.ch)))
                        {
                            switch (cnt.key)
                            {
                                case E_Key.avg:
                                    cnt.set = true;
                                    if (cnt.cntr is ComboBox cmb)
                                    {
                                        X_tagCmb.X_setCmbAvg(cmb, dms.C);
                                    }
                                    break;

                                case E_Key.calTable:
                                    cnt.set = true;
                                    if (cnt.cntr is ComboBox cmb1)
                                    {
                                        X_tagCmb.X_setCmbCals(cmb1, dms.C, cnt.ch);
                                    }
                                    break;

                                case E_Key.uom:
                                    cnt.set = true;
                                    if (cnt.cntr is ComboBox cmb2)
                                    {
                                        X_tagCmb.X_setCmbUOM(cmb2, dms.C);
                                    }
                                    break;

                                // Gain flows the other way: on every pass the control's current
                                // value is written back into the store through setKV.
                                case E_Key.gain:
                                    cnt.set = true;
                                    if (cnt.cntr is System.Windows.Forms.NumericUpDown nUD)
                                    {
                                        dms.C.setKV(E_Key.gain, new U_kVal((int)nUD.Value), cnt.ch);
                                    }
                                    break;

                                default: cnt.set = true; break;
                            }//SW
                        }

                    }//end writable

                }//end not target

            }//end cntr loop

            // Every control is either enabled or blanked here. A marked control is enabled only if
            // it is currently disabled.
            foreach (clsUIcntr cnt in cntrList)
            {
                Control cntr = cnt.cntr;

                if (cnt.set)
                {
                    if (!cntr.Enabled)
                        cntr.Enabled = true;
                }
                else
                {
                    // A blanked control loses its value: its text is cleared, a combo loses its
                    // selection and a numeric box is set to 0. That 0 must lie within the box's
                    // Minimum and Maximum, or the assignment throws.
                    cntr.Text = "";
                    if (cntr is System.Windows.Forms.ComboBox cmb)
                        cmb.SelectedIndex = -1;

                    if (cntr is System.Windows.Forms.NumericUpDown nUD)
                        nUD.Value = 0;

                    cntr.Enabled = false;
                }
            }

            return 0;
        }

        public int updateFontSize(Control container)
        {


            //Get all key controls in container
            string[] keyStrs = Enum.GetNames(typeof(E_Key));
            // Only container is searched here, with the same flag init uses for it. Controls found
            // only under the global control are not touched.
            List<Control> cA =  Util.FindKeyControls(container, keyStrs, true);
            foreach (Control cntr in cA)
            {
                (string name, string key, int ch) = Util.CntrNameToKey(cntr.Name);
                if (Enum.TryParse(key, out E_Key e_key))
                {
                    // Only the signal, SNR and distance displays get the resize event, so their
                    // resize handlers run again.
                    if (e_key == E_Key.signal || e_key == E_Key.snr || e_key == E_Key.snr100 ||
                        e_key == E_Key.snrp   || e_key == E_Key.snrpC ||
                        e_key == E_Key.distn  || e_key == E_Key.distf || e_key == E_Key.distnC  || e_key == E_Key.distfC)                    
                        Util.TriggerResizeEvent(cntr);
                }
            }


            return 0;
        }


        public int init(Control container, Control global, clsDMS dms, int chDef = 1)
        {
            // Every call starts over, so bindings from an earlier init are dropped.
            cntrList.Clear();

            //Get all key controls in container
            string[] keyStrs = Enum.GetNames(typeof(E_Key));
            List<Control> cA = Util.FindKeyControls(container, keyStrs, true);

            // Global controls are searched with the flag false and appended to the container's
            // list. A key found in both places is bound twice.
            List<Control> globalCA = Util.FindKeyControls(global, keyStrs, false);
            cA.AddRange(globalCA);

            //Add all to cnt list. load defaults to controls
            foreach (Control cntr in cA)
            {
                (string name, string key, int cntrCh) = Util.CntrNameToKey(cntr.Name);

                //Get KV attribute for cnt
                if (Enum.TryParse<E_Key>(key, out E_Key e_key))
                {
                    // GetSetting supplies the Ch, RO, Target and ValType attributes for the key.
                    KVsettingAttribute setting = e_key.GetSetting();
                    clsUIcntr u = new clsUIcntr();
                    u.cntr = cntr;
                    u.key = e_key;

                    // A channel-bound key whose name gives channel 0 uses chDef instead: with
                    // chDef 2 it binds to channel 2. A key without channels is forced to 0 even if
                    // its name has a number.
                    if (setting.Ch)
                    {
                        if (cntrCh == 0) cntrCh = chDef;
                    }
                    else
                        cntrCh = 0;

                    u.ch = cntrCh;
                    u.RO = setting.RO;
                    u.Target = setting.Target;
                    u.ValType = setting.ValType;
                    cntrList.Add(u);

                }
            }


            //Load Controls for corresponding targeted key 
            foreach (clsUIcntr cnt in cntrList)
            {
                // Controls whose (key, ch) pair is not in the store keep their current content
                // here, and updateUI later blanks them unless they are targets it fills.
                if (dms.C.ccdKV.ContainsKey((cnt.key, cnt.ch)))
                {
                    if (cnt.key == E_Key.avg)
                    {
                        if (cnt.cntr is ComboBox cmb)
                            dms.C.cmbAvgLoad(cmb);
                    }
                    else
                    if (cnt.key == E_Key.uom)
                    {
                        if (cnt.cntr is ComboBox cmb)
                        {
                            clsUOM.E_UOM uom = dms.C.getKVuom(E_Key.uom, clsUOM.E_UOM.mm);
                            clsUOM.cmbLoad(cmb, uom);
                        }
                    }
                    else
                    if (cnt.key == E_Key.calTable)
                    {
                        if (cnt.cntr is ComboBox cmb)
                            dms.CalTablesToComboBox(cmb, cnt.ch);
                    }
                    else
                    if (cnt.key == E_Key.gain)
                    {
                        // Gain defaults to 100 when no value is read. A value outside the box's
                        // Minimum and Maximum makes the assignment throw.
                        if (cnt.cntr is System.Windows.Forms.NumericUpDown nUD)
                            nUD.Value = dms.C.getKVI(E_Key.gain, cnt.ch, 100);
                    }
                    else
                    if (cnt.key == E_Key.setTemp)
                    {
                        // setTemp is read without a channel argument.
                        if (cnt.cntr is System.Windows.Forms.NumericUpDown nUD)
                            nUD.Value = dms.C.getKVI(E_Key.setTemp);
                    }
                    else
                        switch (cnt.ValType)
                        {
                            // The remaining keys are shown as text, formatted by their value type.
                            case E_kVtype.str:
                                cnt.cntr.Text = dms.C.getKVstr(cnt.key, cnt.ch, "");
                                break;
                            case E_kVtype.i:
                                cnt.cntr.Text = dms.C.getKVI(cnt.key, cnt.ch, int.MinValue).ToString();
                                break;
                            case E_kVtype.dbl:
                                // G7 with the invariant culture gives at most seven significant
                                // digits and a dot as separator, so 0.123456789 becomes
                                // "0.1234568".
                                cnt.cntr.Text = dms.C.getKVD(cnt.key, cnt.ch, double.NaN).ToString("G7", System.Globalization.CultureInfo.InvariantCulture);
                                break;
                            case E_kVtype.dist:
                                // For dist keys the text is the stored unit, not a number, and the
                                // channel is not used.
                                cnt.cntr.Text = dms.C.getKVuom(cnt.key, clsUOM.E_UOM.mm).ToString();
                                break;

                            case E_kVtype.b:
                                // Booleans are shown in lower case.
                                cnt.cntr.Text = dms.C.getKVB(cnt.key, cnt.ch, false) ? "true" : "false";
                                break;

                            case E_kVtype.iA:
                                // Integer arrays are joined with spaces, so {1, 2, 3} becomes "1 2
                                // 3". A null array gives empty text.
                                int[]? ia = dms.C.getKVIA(cnt.key, cnt.ch);
                                if (ia == null)
                                    cnt.cntr.Text = "";
                                else
                                    cnt.cntr.Text = string.Join(" ", ia);
                                break;

                            default: break;

                        }

                }
            }



            // Returns the number of bound controls from both searches together.
            return cntrList.Count;
        }
    }


}
