/*
 * Runs CutGLib cut optimisation for panels (2D) and bars (1D), one engine run per material Id. The
 * input string is parsed into stock and order dictionaries keyed by Id. Each material's stock and
 * parts go to a fresh engine, and its layouts become LayOut objects whose parts are tied back to
 * orders through Info.Counttmp. Results are kept two ways: the engines are returned in a
 * dictionary, and a text summary is built in the static result2d or result1d. Each run starts that
 * text from empty, so the matching string method must be called before the next run.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;
using System.Windows.Forms;

namespace Optimizer
{
    class Cut
    {
        /// <summary>
        /// Each dictProd entry needs a dictRaw entry with the same Id, or the dictRaw[prod.Key]
        /// lookup throws KeyNotFoundException. _blade and _remnant are parsed with Double.Parse
        /// inside the loop, so text that is not a number throws FormatException when the first
        /// material is set up.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, CutGLib.CutEngine> cutEngine2d(string material, string _blade, string _remnant, bool _rotate)
        {
            #region 定义变量

            // The static field is set here and then replaced by a new engine for each material.
            // After the call it refers to the last material's engine, the same object stored last
            // in dictResult.
            m_cutEngine = new CutGLib.CutEngine();

            m_cutEngine.Clear();
            m_cutEngine.SetSiteLicenseKey("YOUR_CUTGLIB_SITE_LICENSE_KEY");
            Dictionary<string, List<Material>> dictProd = new Dictionary<string, List<Material>>(); //生产单物料
            Dictionary<string, List<Material>> dictRaw = new Dictionary<string, List<Material>>();  //原材料
            Dictionary<string, CutGLib.CutEngine> dictResult = new Dictionary<string, CutGLib.CutEngine>();  //优化结果

            #endregion

            #region 准备数据


            cutEngine2dProd(material, out dictProd, out dictRaw);

            #endregion

            #region 开始计算

            // Cleared so the text holds only this run: one entry per material, in dictProd order,
            // each followed by '|'.
            result2d = "";
            foreach (KeyValuePair<string, List<Material>> prod in dictProd)
            {
                #region 单物料优化

                List<LayOut> lolist = new List<LayOut>();

                m_cutEngine = new CutGLib.CutEngine();
                Dictionary<string, Material> dictRawTmp = new Dictionary<string, Material>(); //生产单物料 临时变量


                //材料需求
                foreach (Material mtlprod in dictRaw[prod.Key])
                {
                    foreach (info info in mtlprod.Info)
                    {
                        // Stock comes from every raw Material with this Id. Width goes before
                        // length, the same order used for parts below and read back by
                        // GetStockInfo.
                        m_cutEngine.AddStock(info.Wid, info.Len, info.Count);
                    }
                }

                //需切割的物料
                foreach (Material l in prod.Value)
                {
                    foreach (info info in l.Info)
                    {
                        //counttmp用于记录结果中物料信息：防止有相同情况的不同物料
                        info.Counttmp = info.Count;
                        // Counttmp is reset to Count before each run because GetLolist counts it
                        // down while matching results to orders. The last argument, the caller's
                        // _rotate, says whether the engine may turn the part.
                        m_cutEngine.AddPart(info.Wid, info.Len, info.Count, _rotate);
                    }
                }

                //刀纹
                m_cutEngine.SawWidth = Double.Parse(_blade);
                // The same _remnant trim is set on all four edges, and SawWidth is the width lost
                // to each cut.
                m_cutEngine.TrimLeft = Double.Parse(_remnant);
                m_cutEngine.TrimRight = Double.Parse(_remnant);
                m_cutEngine.TrimTop = Double.Parse(_remnant);
                m_cutEngine.TrimBottom = Double.Parse(_remnant);

                // Execute returns an empty string on success; any other text is the engine's error
                // message.
                string tmp = m_cutEngine.Execute();

                // A failed material still adds its engine to dictResult and leaves
                // "[error:message]|" in the text, so the text keeps one entry per material.
                if (tmp != "")
                {
                    result2d = result2d + "[error:" + tmp + "]" + "|";
                }
                else
                {
                    lolist = GetLolist(m_cutEngine, prod.Value);
                    // Item, thickness and colour come from the group's first order, which
                    // cutEngine2dProd copied from the stock of its segment.
                    result2d = result2d + SerializeObject2d(lolist, prod.Value[0].Item, prod.Value[0].Thick.ToString(), prod.Value[0].Color) + '|';
                }

                // Keyed by material Id; dictProd keys are unique, so Add never meets a duplicate.
                dictResult.Add(prod.Key, m_cutEngine);

                #endregion
            }

            #endregion

            return dictResult;
        }
        /// <summary>
        /// Input is segments joined by '&amp;', each of the form "rawJson|prodJson", and both
        /// halves are JSON arrays of Material. Example: "[A stock]|[A orders]&amp;[B stock]|[B
        /// orders]" gives keys A and B in both dictionaries. Materials with the same Id, from one
        /// segment or several, are appended to the same list. Nothing is caught here: a segment
        /// without '|' throws IndexOutOfRangeException at tmp[1], and an empty stock array throws
        /// at raw_mtls[0].
        /// </summary>
        public static void cutEngine2dProd(string material, out Dictionary<string, List<Material>> dictProd, out Dictionary<string, List<Material>> dictRaw)
        {

            dictProd = new Dictionary<string, List<Material>>();
            dictRaw = new Dictionary<string, List<Material>>();

            #region 处理数据

            string[] materialS = material.Split('&');
            string[] tmp;
            foreach (var m in materialS)
            {
                tmp = m.Split('|');

                string raw_mtl = tmp[0];
                string prod_mtl = tmp[1];

                List<Material> raw_mtls = JsonHelper.DeserializeJsonToList<Material>(raw_mtl);
                List<Material> prod_mtls = JsonHelper.DeserializeJsonToList<Material>(prod_mtl);

                foreach (var c in raw_mtls)
                {
                    if (dictRaw.ContainsKey(c.Id))
                    {
                        dictRaw[c.Id].Add(c);
                    }
                    else
                    {
                        List<Material> lstmtl = new List<Material>();
                        lstmtl.Add(c);
                        dictRaw.Add(c.Id, lstmtl);
                    }

                }
                foreach (var c in prod_mtls)
                {
                    // Every order in the segment takes Item, Color and Thick from the segment's
                    // first stock entry, whatever its own Id.
                    c.Item = raw_mtls[0].Item;
                    c.Color = raw_mtls[0].Color;
                    c.Thick = raw_mtls[0].Thick;
                    if (dictProd.ContainsKey(c.Id))
                    {
                        dictProd[c.Id].Add(c);
                    }
                    else
                    {
                        List<Material> lstmtl = new List<Material>();
                        lstmtl.Add(c);
                        dictProd.Add(c.Id, lstmtl);
                    }
                }
                // Resets Counttmp on every order gathered so far, including those from earlier
                // segments, so every Counttmp equals Count on return.
                foreach (var c in dictProd)
                {
                    foreach (var d in c.Value)
                    {
                        foreach (var info in d.Info)
                        {
                            info.Counttmp = info.Count;
                        }
                    }
                }
            }
            #endregion
        }
        /// <summary>
        /// Returns what the last cutEngine2d wrote, without the trailing '|'.
        /// </summary>
        public static string cutEngine2dString(string material, string _blade, string _remnant, bool _rotate)
        {

            // The trimmed text is stored back, so a second call returns the same string.
            result2d = result2d.TrimEnd('|');

            return result2d;

        }

        /// <summary>
        /// Builds the layout text by concatenation. Keys and values go in without quotes, and
        /// doubles use the current culture's ToString. Only the first waste piece is written, and
        /// its four keys are left out when the layout has none. Example: one layout with two parts
        /// gives [{item:...,wid:...,parts:{part:[{...},{...}]}}].
        /// </summary>
        private static string SerializeObject2d(List<Optimizer.LayOut> lolist, string item, string thick, string color)
        {
            StringBuilder sb = new StringBuilder();
            string json = "[";

            for (int i = 0; i < lolist.Count; i++)
            {
                Optimizer.LayOut lo = lolist[i];
                json += "{";
                json = json + "item" + ":" + item + ",";
                json = json + "thick" + ":" + thick + ",";
                json = json + "color" + ":" + color + ",";
                json = json + "stockcount" + ":" + lo.StockCount + ",";
                json = json + "len" + ":" + lo.Len + ",";
                json = json + "wid" + ":" + lo.Wid + ",";


                if (lo.Was.Count > 0)
                {
                    json = json + "wasteLen" + ":" + lo.Was[0].Len + ",";
                    json = json + "wasteWid" + ":" + lo.Was[0].Wid + ",";
                    json = json + "wasteX" + ":" + lo.Was[0].X + ",";
                    json = json + "wasteY" + ":" + lo.Was[0].Y + ",";
                }
                json = json + "parts" + ":" + "{" + "part" + ":" + "[";
                for (int j = 0; j < lo.Parts.Count; j++)
                {
                    Optimizer.Part p = lo.Parts[j];
                    json = json + "{";
                    json = json + "len" + ":" + p.Len + ",";
                    json = json + "wid" + ":" + p.Wid + ",";
                    json = json + "orderId" + ":" + p.OrderId + ",";
                    json = json + "x" + ":" + p.X + ",";
                    json = json + "y" + ":" + p.Y + "}";
                    if (j < lo.Parts.Count - 1)
                    {
                        json = json + ",";
                    }
                }
                json = json + "]" + "}";
                json = json + "}";
                if (i < lolist.Count - 1)
                {
                    json = json + ",";
                }
            }
            json = json + "]";
            return json;
        }

        /// <summary>
        /// Reads each engine layout into a LayOut: stock size, repeat count, every placed part and
        /// every remaining piece on that stock. Call it only after a successful Execute on this
        /// engine. Parts are tied to orders by walking listProc in order and taking the first Info
        /// whose Len and Wid match within 1e-6 and whose Counttmp is above zero. That Counttmp then
        /// drops by one. Example: if two orders each need two 500 by 300 parts, the first two
        /// matching results go to the first order and the next two to the second. A part with no
        /// match keeps OrderId 0 and a null OrderCode.
        /// </summary>
        public static List<Optimizer.LayOut> GetLolist(CutGLib.CutEngine m_cutEngine, List<Material> listProc)
        {
            List<Optimizer.LayOut> lolist = new List<Optimizer.LayOut>();
            int stockIndex, stockCount, idx, na, nr;
            double len, wid, a;
            double x = 0, y = 0, ox = 0, oy = 0;
            for (int i = 0; i < m_cutEngine.LayoutCount; i++)
            {
                Optimizer.LayOut lo = new Optimizer.LayOut();
                m_cutEngine.GetLayoutInfo(i, out stockIndex, out stockCount);
                bool b;
                // Layout i is cut from stock stockIndex, repeated on stockCount stock pieces.
                m_cutEngine.GetStockInfo(stockIndex, out wid, out len, out b);
                a = m_cutEngine.GetPartCountOnStock(stockIndex);
                lo.Layout = i;
                lo.StockCount = stockCount;
                lo.Len = len;
                lo.Wid = wid;
                lo.PartsCount = a;
                for (int j = 0; j < a; j++)
                {
                    Optimizer.Part p = new Optimizer.Part();
                    idx = m_cutEngine.GetPartIndexOnStock(stockIndex, j);
                    // The engine's x and y sizes go to Wid and Len, the same order as AddPart's
                    // width and length, so they compare with Info.Wid and Info.Len. ox and oy
                    // become the part's X and Y.
                    m_cutEngine.GetResultPart(idx, out na, out x, out y, out ox, out oy, out b);
                    p.Len = y;
                    p.Wid = x;
                    p.X = ox;
                    p.Y = oy;
                    bool found = false;
                    //将物料的order_code，添加到part中
                    foreach (var c in listProc)
                    {
                        foreach (var d in c.Info)
                        {
                            if ((Math.Abs(d.Len - p.Len) < 0.000001) && (Math.Abs(d.Wid - p.Wid) < 0.000001) && (d.Counttmp > 0))
                            {
                                p.OrderCode = c.Order_Code;
                                p.OrderId = c.OrderId;
                                d.Counttmp--;
                                found = true;
                                break;
                            }
                        }
                        if (found)
                        {
                            break;
                        }
                    }
                    // b is reused here for the rotation flag from GetResultPart.
                    p.Rotated = b;
                    lo.Parts.Add(p);

                }
                // Each remaining piece on the stock becomes a Waste, in engine order;
                // SerializeObject2d writes only the first.
                a = m_cutEngine.GetRemainingPartCountOnStock(stockIndex);
                for (int j = 0; j < a; j++)
                {
                    Optimizer.Waste w = new Optimizer.Waste();
                    idx = m_cutEngine.GetRemainingPartIndexOnStock(stockIndex, j);
                    m_cutEngine.GetRemainingPart(idx, out na, out x, out y, out ox, out oy);
                    w.Len = x;
                    w.Wid = y;
                    w.X = ox;
                    w.Y = oy;
                    lo.Was.Add(w);
                }
                lolist.Add(lo);
            }
            return lolist;
        }


        /// <summary>
        /// Parses the same '&amp;'-joined "rawJson|prodJson" segments as cutEngine2dProd, with two
        /// differences. Empty segments, as from "a&amp;&amp;b" or a trailing '&amp;', are dropped.
        /// An exception in one segment is shown in a message box and parsing goes on with the next.
        /// Entries added before the exception in that segment stay in the dictionaries.
        /// </summary>
        public static void cutEngine1dProd(string material, out Dictionary<string, List<Material>> dictProd, out Dictionary<string, List<Material>> dictRaw)
        {

            dictProd = new Dictionary<string, List<Material>>();
            dictRaw = new Dictionary<string, List<Material>>();


            #region 处理数据

            string[] materialS = material.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
            string[] tmp;
            foreach (var m in materialS)
            {
                try
                {
                    tmp = m.Split('|');

                    string raw_mtl = tmp[0];
                    string prod_mtl = tmp[1];

                    List<Material> raw_mtls = JsonHelper.DeserializeJsonToList<Material>(raw_mtl);
                    List<Material> prod_mtls = JsonHelper.DeserializeJsonToList<Material>(prod_mtl);

                    foreach (var c in raw_mtls)
                    {
                        if (dictRaw.ContainsKey(c.Id))
                        {
                            dictRaw[c.Id].Add(c);
                        }
                        else
                        {
                            List<Material> lstmtl = new List<Material>();
                            lstmtl.Add(c);
                            dictRaw.Add(c.Id, lstmtl);
                        }

                    }
                    foreach (var c in prod_mtls)
                    {
                        c.Item = raw_mtls[0].Item;
                        c.Color = raw_mtls[0].Color;
                        c.Thick = raw_mtls[0].Thick;
                        if (dictProd.ContainsKey(c.Id))
                        {
                            dictProd[c.Id].Add(c);
                        }
                        else
                        {
                            List<Material> lstmtl = new List<Material>();
                            lstmtl.Add(c);
                            dictProd.Add(c.Id, lstmtl);
                        }
                    }
                    foreach (var c in dictProd)
                    {
                        foreach (var d in c.Value)
                        {
                            foreach (var info in d.Info)
                            {
                                info.Counttmp = info.Count;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.ToString());
                }
            }
            #endregion
        }
        /// <summary>
        /// Bar version of cutEngine2d. Stock and parts are given by length and count only, with no
        /// rotation, and trim is set on the two ends. A failed ExecuteLinear leaves no entry in
        /// result1d, though its engine is still added to dictResult, so there can be fewer
        /// '|'-separated entries than materials.
        /// </summary>
        public static Dictionary<string, CutGLib.CutEngine> cutEngine1d(string material, string _blade, string _remnant)
        {
            #region 定义变量

            m_cutEngine = new CutGLib.CutEngine();

            m_cutEngine.Clear();
            m_cutEngine.SetSiteLicenseKey("YOUR_CUTGLIB_SITE_LICENSE_KEY");
            Dictionary<string, List<Material>> dictProd = new Dictionary<string, List<Material>>(); //生产单物料
            Dictionary<string, List<Material>> dictRaw = new Dictionary<string, List<Material>>();  //原材料
            Dictionary<string, CutGLib.CutEngine> dictResult = new Dictionary<string, CutGLib.CutEngine>();  //优化结果

            #endregion

            #region 准备数据


            cutEngine1dProd(material, out dictProd, out dictRaw);

            #endregion

            #region 开始计算


            result1d = "";

            foreach (KeyValuePair<string, List<Material>> prod in dictProd)
            {
                #region 单物料优化


                List<Optimizer.LayOut> lolist = new List<Optimizer.LayOut>();
                m_cutEngine = new CutGLib.CutEngine();
                Dictionary<string, Material> dictRawTmp = new Dictionary<string, Material>(); //生产单物料 临时变量


                //材料需求
                foreach (Material mtlprod in dictRaw[prod.Key])
                {
                    foreach (info info in mtlprod.Info)
                    {
                        m_cutEngine.AddLinearStock(info.Len, info.Count);
                    }
                }

                //需切割的物料
                foreach (Material l in prod.Value)
                {
                    foreach (info info in l.Info)
                    {
                        //counttmp用于记录结果中物料信息：防止有相同情况的不同物料
                        info.Counttmp = info.Count;
                        m_cutEngine.AddLinearPart(info.Len, info.Count);
                    }
                }

                //刀纹
                m_cutEngine.TrimLeft = Double.Parse(_remnant);
                m_cutEngine.TrimRight = Double.Parse(_remnant);
                m_cutEngine.SawWidth = Double.Parse(_blade);


                string tmp = m_cutEngine.ExecuteLinear();

                if (tmp == "")
                {
                    lolist = GetLinearLolist(m_cutEngine, prod.Value);
                    // Each entry is the Newtonsoft JSON of this material's layouts, followed by
                    // '|'.
                    result1d = result1d + SerializeObject1d(lolist) + '|';
                }

                dictResult.Add(prod.Key, m_cutEngine);

                #endregion
            }

            #endregion

            return dictResult;
        }
        /// <summary>
        /// Returns the text of the last cutEngine1d call with the trailing '|' removed; the trimmed
        /// text is stored back.
        /// </summary>
        public static string cutEngine1dString(string material, string _blade, string _remnant)
        {
            result1d = result1d.TrimEnd('|');
            return result1d;
        }

        //线性
        public static List<Optimizer.LayOut> GetLinearLolist(CutGLib.CutEngine m_cutEngine, List<Material> listProc)
        {
            // Turns bar results into LayOut objects. A part goes to the first Info with length
            // equal within 1e-5 and Counttmp above 0. That Counttmp drops by stockCount, since the
            // layout repeats on that many bars. Example: a layout cut from 3 bars that holds one
            // 600 part lowers the matching Counttmp by 3.
            List<Optimizer.LayOut> lolist = new List<Optimizer.LayOut>();
            int stockIndex, stockCount, idx, na, nr;
            double len, a;
            double x = 0;
            for (int i = 0; i < m_cutEngine.LayoutCount; i++)
            {
                Optimizer.LayOut lo = new Optimizer.LayOut();
                m_cutEngine.GetLayoutInfo(i, out stockIndex, out stockCount);
                bool b;
                m_cutEngine.GetLinearStockInfo(stockIndex, out len, out b);
                a = m_cutEngine.GetPartCountOnStock(stockIndex);
                lo.PartsCount = a;
                lo.Len = len;
                lo.StockCount = stockCount;
                lo.Layout = i;
                // Item, thickness and colour are set on every layout from the group's first order,
                // so the JSON carries them per layout.
                lo.Item = listProc[0].Item;
                lo.Thick = listProc[0].Thick;
                lo.Color = listProc[0].Color;
                for (int j = 0; j < a; j++)
                {
                    Optimizer.Part p = new Optimizer.Part();
                    idx = m_cutEngine.GetPartIndexOnStock(stockIndex, j);
                    // len and x become the part's Len and X; these are the only size and position
                    // values a bar part gets.
                    m_cutEngine.GetResultLinearPart(idx, out na, out len, out x);
                    p.Len = len;
                    {
                        bool flag = false;
                        //将物料的order_code，添加到part中
                        foreach (var c in listProc)
                        {
                            foreach (var d in c.Info)
                            {
                                if ((Math.Abs(d.Len - len) < 0.00001) && (d.Counttmp > 0))
                                {
                                    p.OrderId = c.OrderId;
                                    p.OrderCode = c.Order_Code;
                                    d.Counttmp -= stockCount;
                                    flag = true;
                                    break;
                                }
                            }
                            if (flag)
                            {
                                break;
                            }
                        }
                        p.X = x;
                        lo.Parts.Add(p);
                    }

                }
                a = m_cutEngine.GetRemainingPartCountOnStock(stockIndex);
                for (int j = 0; j < a; j++)
                {
                    idx = m_cutEngine.GetRemainingPartIndexOnStock(stockIndex, j);
                    m_cutEngine.GetRemainingLinearPart(idx, out na, out len, out x);
                    Optimizer.Waste w = new Optimizer.Waste();
                    w.Len = len;
                    w.X = x;
                    lo.Was.Add(w);
                }
                // With no remaining piece, a zero Waste at X 0 is added, so Was is never empty for
                // a bar layout.
                if (a == 0)
                {
                    Optimizer.Waste w = new Optimizer.Waste();
                    w.Len = 0;
                    w.X = 0;
                    lo.Was.Add(w);
                }
                lolist.Add(lo);
            }
            return lolist;
        }

        //JSON 序列化方法 
        private static string SerializeObject1d(List<Optimizer.LayOut> lolist)
        {
            // Writes every public property of each LayOut with its Parts and Was lists; Wid and Y
            // stay 0 for bars.
            return Newtonsoft.Json.JsonConvert.SerializeObject(lolist);
        }

        /// <summary>
        /// Shared by cutEngine2d and cutEngine1d, and each call reassigns it.
        /// </summary>
        private static CutGLib.CutEngine m_cutEngine = new CutGLib.CutEngine();
        /// <summary>
        /// Texts kept between a run and its string call; each run starts them from empty.
        /// </summary>
        private static string result2d = "";
        private static string result1d = "";
    }
}
