/*
 * Wraps a constraint solver and its settings object behind a cutting-optimization class exposed to
 * COM through a ProgId. Callers add parts and stock, set options through properties that forward
 * to the shared settings, and run Execute or ExecuteLinear. They then read back layouts, placed
 * parts, remainders and cuts by index. Part indexes passed in and returned by the public methods
 * are input indexes, which private lookups translate to and from the solver's result order.
 * License keys cap the solver's pair counts, and those caps are re-read whenever a key changes.
 * Results can also be drawn to PNG or written as DXF or CSV.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Drawing;

using CommonLib;
using System.IO;

namespace CutGLib
{
    [Guid("404EB788-78DB-443B-BF75-E369DD9AE03A"), ProgId("CutGLib.CutEngine"),
     ClassInterface(ClassInterfaceType.None)]
    public class CutEngine : _CutEngine
    {
        /// <summary>
        /// Settings object the constructor hands to the solver, so every property setter below
        /// changes what the next calculation uses.
        /// </summary>
        private CutSettings StockTask;
        /// <summary>
        /// Solver holding the added parts and stock and, after a run, all the result data read by
        /// the getters.
        /// </summary>
        private ConstraintSolver Manager;
        /// <summary>
        /// Maps a hardware code to a license key. RegisterComputerLicenseKey fills it, capped at 20
        /// entries, and LoadRegisteredComputerLicenseKey reads it.
        /// </summary>
        private Dictionary<string, string> fHardwareLicenses = new Dictionary<string, string>();

        public CutEngine()
        {
            StockTask = new CutSettings();
            Manager = new ConstraintSolver();
            // Limits are applied before the settings are attached, so a new engine starts with
            // whatever key LicenseKeys already holds.
            Manager.SetMaxPairCount(LicenseKeys.GetLicenseLevel());
            Manager.SetMaxSecondaryPairCount(LicenseKeys.GetSiteLicenseLevel());
            Manager.SetSession(StockTask);
        }

        /// <summary>
        /// Shared by all Execute overloads. When the license check fails, it returns a message from
        /// the string table without running. Otherwise it stores the callback on the solver and
        /// passes through the solver's string. The stored callback replaces any earlier one, even
        /// with null.
        /// </summary>
        private string InternalCalculate(bool aIsLinear, OnCalcState aCalcStateEvent)
        {
            if (PartIntersection())
            {
                return StringTable.GetString(-142441729);
            }
            Manager.CalcCallback = aCalcStateEvent;
            return Manager.RunCalculation(aIsLinear);
        }

        /// <summary>
        /// Maps a caller's input part index to the solver's result index. Any index outside the
        /// lookup, such as -1 or Count, gives -1.
        /// </summary>
        private int Inp2ResPartIndex(int aInputIndex)
        {
            if ((aInputIndex >= 0) && (aInputIndex < Manager.PrimaryLookup().Count()))
                return Manager.PrimaryLookup().GetItem(aInputIndex);
            else
                return -1;
        }

        /// <summary>
        /// Reverse of Inp2ResPartIndex: turns a solver result index back into the caller's input
        /// index, with -1 for values out of range.
        /// </summary>
        private int Res2InpPartIndex(int aResultIndex)
        {
            if ((aResultIndex >= 0) && (aResultIndex < Manager.SecondaryLookup().Count()))
                return Manager.SecondaryLookup().GetItem(aResultIndex);
            else
                return -1;
        }

        /// <summary>
        /// True when a calculation must be refused: LicenseKeys.PartInCommon() is zero and
        /// ExcessQuantity() is not positive. Both conditions must hold.
        /// </summary>
        private bool PartIntersection()
        {
            return ((LicenseKeys.PartInCommon() == 0) && !(LicenseKeys.ExcessQuantity() > 0));
        }

        #region CutEngine interface
        /// <summary>
        /// Only the solver is reset; StockTask and fHardwareLicenses are not touched by this
        /// method.
        /// </summary>
        public void Clear()
        {
            Manager.Reset();
        }

        public string ComputerHardwareCode()
        {
            return LicenseKeys.GetHardwareCode();
        }

        /// <summary>
        /// The solver keeps its own copies of both limits, so both are re-read from LicenseKeys
        /// after the key is stored.
        /// </summary>
        public void SetComputerLicenseKey(string aLicenseKey)
        {
            LicenseKeys.SetLicenseKey(aLicenseKey);
            Manager.SetMaxPairCount(LicenseKeys.GetLicenseLevel());
            Manager.SetMaxSecondaryPairCount(LicenseKeys.GetSiteLicenseLevel());
        }

        /// <summary>
        /// Applies a key registered for this machine's hardware code. With none registered, it
        /// returns false and changes nothing.
        /// </summary>
        public bool LoadRegisteredComputerLicenseKey()
        {
            string hardwareID = ComputerHardwareCode();
            string licenseKey;
            if (fHardwareLicenses.TryGetValue(hardwareID, out licenseKey))
            {
                SetComputerLicenseKey(licenseKey);
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// A duplicate hardware code is ignored and the first key is kept. Once 20 codes are
        /// stored, further ones are dropped silently.
        /// </summary>
        public void RegisterComputerLicenseKey(string aHardwareCode, string aLicenseKey)
        {
            if ((fHardwareLicenses.Count < 20) &&
                (!fHardwareLicenses.ContainsKey(aHardwareCode)))
            {
                fHardwareLicenses.Add(aHardwareCode, aLicenseKey);
            }
        }

        /// <summary>
        /// Same refresh of both solver limits as in SetComputerLicenseKey.
        /// </summary>
        public void SetSiteLicenseKey(string aLicenseKey)
        {
            LicenseKeys.SetSiteLicenseKey(aLicenseKey);
            Manager.SetMaxPairCount(LicenseKeys.GetLicenseLevel());
            Manager.SetMaxSecondaryPairCount(LicenseKeys.GetSiteLicenseLevel());
        }

        /// <summary>
        /// Full form the other 2D AddPart overloads reduce to; an empty ID is passed when none is
        /// given. Returns whether the solver accepted the part.
        /// </summary>
        public bool AddPart(double AWidth, double AHeight, int aCount, bool ARotatable, string aID)
        {
            return Manager.TryAddConstraint(AWidth, AHeight, aCount, aID, ARotatable);
        }

        public bool AddPart(double AWidth, double AHeight, int aCount, bool ARotatable)
        {
            return Manager.TryAddConstraint(AWidth, AHeight, aCount, String.Empty, ARotatable);
        }

        /// <summary>
        /// Defaults: count 1 here, and rotatable true in the overloads that omit it.
        /// </summary>
        public bool AddPart(double AWidth, double AHeight, bool ARotatable)
        {
            return AddPart(AWidth, AHeight, 1, ARotatable);
        }

        public bool AddPart(double AWidth, double AHeight, int aCount)
        {
            return AddPart(AWidth, AHeight, aCount, true);
        }

        public bool AddPart(double AWidth, double AHeight)
        {
            return AddPart(AWidth, AHeight, 1, true);
        }

        public void SetVerticalCutDirection()
        {
            SetVerticalCutDirection(false);
        }

        /// <summary>
        /// Fixes the cut direction and stores aRollMode with it; the parameterless overload passes
        /// false.
        /// </summary>
        public void SetVerticalCutDirection(bool aRollMode)
        {
            StockTask.SetCutDirection(CalcMode.Vertical);
            StockTask.SetRollMode(aRollMode);
        }

        public void SetHorizontalCutDirection()
        {
            SetHorizontalCutDirection(false);
        }

        public void SetHorizontalCutDirection(bool aRollMode)
        {
            StockTask.SetCutDirection(CalcMode.Horizontal);
            StockTask.SetRollMode(aRollMode);
        }

        /// <summary>
        /// Automatic direction takes no roll flag, so roll mode is always cleared.
        /// </summary>
        public void SetAutoCutDirection()
        {
            StockTask.SetCutDirection(CalcMode.Automatic);
            StockTask.SetRollMode(false);
        }

        /// <summary>
        /// Stock goes through the indexed solver call, whose last argument is 1 for waste stock and
        /// 0 otherwise, as the five-argument overload shows.
        /// </summary>
        public bool AddStock(double AWidth, double AHeight, int aCount)
        {
            return Manager.TryAddIndexedConstraint(AWidth, AHeight, aCount, String.Empty, 0);
        }

        public bool AddStock(double AWidth, double AHeight, int aCount, string aID)
        {
            return Manager.TryAddIndexedConstraint(AWidth, AHeight, aCount, aID, 0);
        }

        public bool AddStock(double AWidth, double AHeight)
        {
            return AddStock(AWidth, AHeight, 1);
        }

        public bool AddStock(double AWidth, double AHeight, int aCount, string aID, bool aWaste)
        {
            return Manager.TryAddIndexedConstraint(AWidth, AHeight, aCount, aID, aWaste ? 1 : 0);
        }

        /// <summary>
        /// A linear part is a 2D part of height 1 that may not rotate, so length 2500 becomes a
        /// 2500 × 1 part.
        /// </summary>
        public bool AddLinearPart(double ALength, int aCount)
        {
            return AddPart(ALength, 1, aCount, false);
        }

        public bool AddLinearPart(double ALength, int aCount, string aID)
        {
            return AddPart(ALength, 1, aCount, false, aID);
        }

        public bool AddLinearPart(double ALength)
        {
            return AddPart(ALength, 1, 1, false);
        }

        /// <summary>
        /// Angled linear parts take a separate solver call that carries the start and end angles;
        /// the three strings after the count are passed empty here.
        /// </summary>
        public bool AddLinearPart(double ALength, int aCount, double aAngleStart, double aAngleEnd)
        {
            return Manager.TryAddSingleConstraint(ALength, aCount, aAngleStart, aAngleEnd, String.Empty, String.Empty, String.Empty);
        }

        public bool AddLinearPart(double ALength, int aCount, double aAngleStart, double aAngleEnd, string aID)
        {
            return Manager.TryAddSingleConstraint(ALength, aCount, aAngleStart, aAngleEnd, aID, String.Empty, String.Empty);
        }

        /// <summary>
        /// Linear stock is stock of height 1, matching the height-1 linear parts.
        /// </summary>
        public bool AddLinearStock(double ALength, int aCount)
        {
            return AddStock(ALength, 1, aCount);
        }

        public bool AddLinearStock(double ALength, int aCount, string aID)
        {
            return AddStock(ALength, 1, aCount, aID);
        }

        public bool AddLinearStock(double ALength)
        {
            return AddLinearStock(ALength, 1);
        }

        public bool AddLinearStock(double ALength, int aCount, string aID, bool aWaste)
        {
            return AddStock(ALength, 1, aCount, aID, aWaste);
        }        

        /// <summary>
        /// Execute runs the 2D calculation and ExecuteLinear the linear one. The overloads without
        /// a callback clear any callback stored by an earlier run.
        /// </summary>
        public string Execute(OnCalcState aCalcStateEvent)
        {
            return InternalCalculate(false, aCalcStateEvent);
        }

        public string Execute()
        {
            return InternalCalculate(false, null);
        }        

        public string ExecuteLinear()
        {
            return InternalCalculate(true, null);
        }

        public string ExecuteLinear(OnCalcState aCalcStateEvent)
        {
            return InternalCalculate(true, aCalcStateEvent);
        }

        /// <summary>
        /// Valid layouts run from 0 to LayoutCount - 1. A layout covers the consecutive stock
        /// indexes aFirstStock to aFirstStock + aStockCount - 1. An out-of-range layout gives false
        /// with both outputs zero.
        /// </summary>
        public bool GetLayoutInfo(int aLayout, out int aFirstStock, out int aStockCount)
        {
            if ((aLayout >= Manager.Snapshots().Count) || (aLayout < 0))
            {
                aFirstStock = 0;
                aStockCount = 0;
                return false;
            }
            else
            {
                Candidate Lay = Manager.Snapshots()[aLayout];
                aFirstStock = Lay.FirstSheetIndex;
                aStockCount = Lay.SheetCount;
                return true;
            }
        }

        /// <summary>
        /// Returns 0 for an unknown layout and measures only the layout's first stock. A positive
        /// cross section selects the linear branch, which returns from inside and never reaches the
        /// area code after it.
        /// </summary>
        public double GetLayoutFillRatio(int aLayout)
        {
            if ((aLayout >= Manager.Snapshots().Count) || (aLayout < 0))
                return 0;
            Candidate Lay = Manager.Snapshots()[aLayout];
            double partArea = 0;
            double SLength;
            double SWidth;
            double X;
            double Y;
            double lastWidth = 0;
            bool Linear;
            if (Manager.Session().GetCrossSection() > 0)
            {//linear
                GetStockInfo(Lay.FirstSheetIndex, out SLength, out SWidth, out Linear);
                int PartCount = GetRemainingPartCountOnStock(Lay.FirstSheetIndex);
                // With a remainder, fill is the stock length minus the remainder, where the
                // remainder is first reduced by the angled run at its end. A 6000 stock with a
                // 1200 remainder and zero angle run gives 4800 / 6000 = 0.8. With no remainder,
                // the stock counts as full and 1 is returned.
                if (PartCount > 0)
                {
                    double remainderAngle;
                    double remainderLength;
                    // Only the first remainder on the stock is used.
                    int remainderIndex = GetRemainingPartIndexOnStock(Lay.FirstSheetIndex, 0);
                    int aStock;
                    GetRemainingLinearPart(remainderIndex, out aStock, out remainderLength, out Y, out remainderAngle);
                    // The angle run is the absolute value Distance.FromAngle gives for the
                    // remainder's angle and the session cross section.
                    double angleRun = Math.Abs(Distance.FromAngle(remainderAngle, Manager.Session().GetCrossSection()));
                    return ((SLength - (remainderLength - angleRun))) / SLength;
                }
                return 1;
            }
            else
            {
                int H;
                // Sums the area of every part placed on the stock. Linear is filled from
                // GetResultPart's rotated output. Swapping the sides leaves the area unchanged but
                // decides which side lastWidth records.
                int PartCount = GetPartCountOnStock(Lay.FirstSheetIndex);
                for (int J = 0; J < PartCount; J++)
                {
                    H = GetPartIndexOnStock(Lay.FirstSheetIndex, J);
                    GetResultPart(H, out int sheet, out SLength, out SWidth, out X, out Y, out Linear, out string id);
                    if (Linear)
                    {
                        lastWidth = SWidth;
                        SWidth = SLength;
                        SLength = lastWidth;
                    }
                    partArea = partArea + (SLength * SWidth);
                    lastWidth = SWidth;
                }
            }
            // For example, a 2000 × 1000 stock holding 1,500,000 of part area gives 0.75. lastWidth
            // holds the width from the last part and can widen the divisor.
            GetStockInfo(Lay.FirstSheetIndex, out SLength, out SWidth, out Linear);
            if (SWidth < lastWidth)
            {
                SWidth = lastWidth;
            }
            return (partArea / (SLength * SWidth));
        }

        /// <summary>
        /// Parts placed on a stock, counted from the solver's primary group; a stock with no group
        /// gives 0.
        /// </summary>
        public int GetPartCountOnStock(int aStock)
        {
            IntList parts = Manager.PrimaryGroup(aStock);
            if (parts != null)
            {
                return parts.Count();
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the input index of the aPart-th part on the stock, translated back from the
        /// result index, so it can go straight to GetResultPart. Gives -1 when the stock or
        /// position is unknown.
        /// </summary>
        public int GetPartIndexOnStock(int aStock, int aPart)
        {
            IntList parts = Manager.PrimaryGroup(aStock);
            if (parts != null)
            {
                if ((aPart >= 0) && (aPart < parts.Count()))
                {
                    return Res2InpPartIndex(parts.GetItem(aPart));
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Remainders are counted from the secondary group, with 0 when the stock has no group.
        /// </summary>
        public int GetRemainingPartCountOnStock(int aStock)
        {
            IntList parts = Manager.SecondaryGroup(aStock);
            if (parts != null)
            {
                return parts.Count();
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Unlike GetPartIndexOnStock, the index is returned untranslated, because the remainder
        /// getters take the solver's own remainder index.
        /// </summary>
        public int GetRemainingPartIndexOnStock(int aStock, int aPart)
        {
            IntList parts = Manager.SecondaryGroup(aStock);
            if (parts != null)
            {
                if ((aPart >= 0) && (aPart < parts.Count()))
                {
                    return parts.GetItem(aPart);
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Total count of the solver's linear cut list across every stock.
        /// </summary>
        public int GetLinearCutsCount()
        {
            return Manager.Solver().LinearCuts().GetTotalCount();
        }

        /// <summary>
        /// Discards the angle and otherwise does the same lookup as the four-output overload.
        /// </summary>
        public bool GetLinearCut(int aCut, out int aStock, out double aLocation)
        {
            double angle;
            return GetLinearCut(aCut, out aStock, out aLocation, out angle);
        }

        /// <summary>
        /// aCut indexes the whole cut list, whereas GetLinearStockCut counts cuts within one stock.
        /// </summary>
        public bool GetLinearCut(int aCut, out int aStock, out double aLocation, out double aAngle)
        {
            return Manager.Solver().LinearCuts().TryLocatePoint(aCut, out aStock, out aLocation, out aAngle);
        }

        public bool GetLinearStockCut(int aStock, int aCut, out double aLocation)
        {
            double angle;
            return GetLinearStockCut(aStock, aCut, out aLocation, out angle);
        }

        public bool GetLinearStockCut(int aStock, int aCut, out double aLocation, out double aAngle)
        {
            return Manager.Solver().LinearCuts().TryGetPoint(aStock, aCut, out aLocation, out aAngle);
        }

        /// <summary>
        /// Every result-part getter translates the input index first, so an unknown index reaches
        /// the solver as -1. Outputs an overload does not expose are read into locals and dropped.
        /// </summary>
        public bool GetResultLinearPart(int aPart, out int aStock, out double aLength, out double aLocation)
        {
            String aID = String.Empty;
            bool R;
            bool F;
            double S;
            double E;
            return Manager.TryGetElementInfo(Inp2ResPartIndex(aPart), out aStock, out aLength, out S, out E, out aLocation, out aID, out R, out F);
        }

        public bool GetResultLinearPart(int aPart, out int aStock, out double aLength, out double aLocation, out String aID)
        {
            bool R;
            bool F;
            double S;
            double E;
            return Manager.TryGetElementInfo(Inp2ResPartIndex(aPart), out aStock, out aLength, out S, out E, out aLocation, out aID, out R, out F);
        }

        public bool GetResultLinearPart(int aPart, out int aStock, out double aLength, out double aAngleStart, out double aAngleEnd, out double aLocation, out bool aRotated, out bool aFlipped)
        {
            String aID = String.Empty;
            return Manager.TryGetElementInfo(Inp2ResPartIndex(aPart), out aStock, out aLength, out aAngleStart, out aAngleEnd, out aLocation, out aID, out aRotated, out aFlipped);
        }

        public bool GetResultLinearPart(int aPart, out int aStock, out double aLength, out double aAngleStart, out double aAngleEnd, out double aLocation, out bool aRotated, out bool aFlipped, out String aID)
        {
            return Manager.TryGetElementInfo(Inp2ResPartIndex(aPart), out aStock, out aLength, out aAngleStart, out aAngleEnd, out aLocation, out aID, out aRotated, out aFlipped);
        }

        /// <summary>
        /// Remaining parts are addressed by the solver's remainder index, as
        /// GetRemainingPartIndexOnStock returns it, with no translation.
        /// </summary>
        public bool GetRemainingLinearPart(int aPart, out int aStock, out double aLength, out double aLocation)
        {
            double EndLength;
            string ResID=String.Empty;
            return Manager.TryGetSecondaryItem(aPart, out aStock, out aLength, out EndLength, out aLocation, out ResID);
        }

        public bool GetRemainingLinearPart(int aPart, out int aStock, out double aLength, out double aLocation, out double aAngle)
        {
            String ResID=String.Empty;
            return Manager.TryGetSecondaryItem(aPart, out aStock, out aLength, out aAngle, out aLocation, out ResID);
        }

        /// <summary>
        /// For linear stock, the length is the stock's width output and the height output is
        /// discarded.
        /// </summary>
        public bool GetLinearStockInfo(int aStock, out double aLength, out bool aActive)
        {
            double sWidth;
            return GetStockInfo(aStock, out aLength, out sWidth, out aActive);
        }

        public bool GetLinearStockInfo(int aStock, out double aLength, out bool aActive, out string aID)
        {
            double sWidth;
            return GetStockInfo(aStock, out aLength, out sWidth, out aActive, out aID);
        }

        /// <summary>
        /// Gives the stock, size, position and rotated flag for an input part index.
        /// </summary>
        public bool GetResultPart(int aPart, out int aStock, out double aWidth, out double aHeight, out double aX, out double aY, out bool aRotated)
        {
            String aID = String.Empty;            
            return Manager.TryGetDetails(Inp2ResPartIndex(aPart), out aStock, out aWidth, out aHeight, out aX, out aY, out aRotated, out aID);
        }

        public bool GetResultPart(int aPart, out int aStock, out double aWidth, out double aHeight, out double aX, out double aY, out bool aRotated, out String aID)
        {
            return Manager.TryGetDetails(Inp2ResPartIndex(aPart), out aStock, out aWidth, out aHeight, out aX, out aY, out aRotated, out aID);
        }

        public bool GetRemainingPart(int aPart, out int aStock, out double aWidth, out double aHeight, out double aX, out double aY)
        {
            String ResID = String.Empty;
            return Manager.TryGetSecondaryItemDetails(aPart, out aStock, out aWidth, out aHeight, out aX, out aY, out ResID);
        }

        /// <summary>
        /// Outputs are reset first, so a false return still leaves them zero or empty. Returns
        /// false when the solver reports no items or aStock is not below the sheet count.
        /// </summary>
        public bool GetStockInfo(int aStock, out double aWidth, out double aHeight, out bool aActive, out string aID)
        {
            aWidth = 0;
            aHeight = 0;
            aActive = false;
            aID = String.Empty;
            if ((!Manager.HasItems())||(aStock >= Manager.Layout().SheetCount()))
            {
                return false;
            }

            StockSheet S = Manager.Layout().Sheet(aStock);
            aWidth = S.GetWidth();
            aHeight = S.GetHeight();
            aActive = S.IsActive();
            aID = S.GetID();
            return true;
        }

        public bool GetStockInfo(int aStock, out double aWidth, out double aHeight, out bool aActive)
        {
            string aID;
            return GetStockInfo(aStock, out aWidth, out aHeight, out aActive, out aID);            
        }

        /// <summary>
        /// Image overloads without a size default to 1000 pixels on the longer side.
        /// </summary>
        public bool CreateLinearStockImage(int aStock, string aImageFileName, int aMaxSize)
        {
            return CreateStockImageInternal(aStock, aImageFileName, aMaxSize, true);
        }

        public bool CreateLinearStockImage(int aStock, string aImageFileName)
        {
            return CreateStockImageInternal(aStock, aImageFileName, 1000, true);
        }

        public bool CreateStockImage(int aStock, string aImageFileName, int aMaxSize)
        {
            return CreateStockImageInternal(aStock, aImageFileName, aMaxSize, false);
        }

        /// <summary>
        /// Renders one stock, its placed parts and its remainders to a PNG file. The size is
        /// clamped to 50..4000 and any existing file is deleted first. False is returned if that
        /// delete fails, and also for an unknown stock.
        /// </summary>
        private bool CreateStockImageInternal(int aStock, string aImageFileName, int aMaxSize, bool aLinear)
        {
            if (aMaxSize < 50)
            {
                aMaxSize = 50;
            }
            else if (aMaxSize > 4000)
            {
                aMaxSize = 4000;
            }

            if (File.Exists(aImageFileName))
            {//Delete old file
                try
                {
                    File.Delete(aImageFileName);
                }
                catch
                {
                    return false;
                }
            }

            double SLength;
            double SWidth;
            bool Active;
            if (!GetStockInfo(aStock, out SLength, out SWidth, out Active))
            {
                return false;
            }

            // A linear stock has no real width, so a width is made up that draws as a thin bar.
            // Length 6000 at size 1000 gives width 360 and ratio about 16.67, so Lx = 1000 and Ly
            // = ceil(1000 / ratio), around 60 pixels.
            if (aLinear)
            {
                SWidth = 60 * (SLength / aMaxSize);
            }
            double Ratio = SLength / SWidth;
            int Lx;
            int Ly;
            // The longer side gets aMaxSize pixels and the other side is scaled and rounded up. A
            // 1000 × 2000 sheet at size 1000 gives ratio 0.5, so Ly = 1000 and Lx = 500.
            if (Ratio > 1.0)
            {
                Lx = aMaxSize;
                Ly = (int)Math.Ceiling(aMaxSize / Ratio);
            }
            else
            {
                Ly = aMaxSize;
                Lx = (int)Math.Ceiling(aMaxSize * Ratio);
            }

            ImageRenderer cad = new ImageRenderer();
            StockGroup stockGroup = new StockGroup();
            // The stock is drawn from a new sheet shape of the queried size, not from the solver's
            // own sheet object.
            StockSheet stockShape = new StockSheet(SLength, SWidth, 0, String.Empty);
            stockGroup.AddShape(stockShape);
            cad.AddCommand(stockGroup);
            PartGroup partGroup = new PartGroup();
            // SetAllowHide gets false for linear images and true for sheet images; both groups get
            // priority 1.
            partGroup.SetAllowHide(!aLinear);
            cad.AddCommand(partGroup);
            partGroup.SetPriority(1);
            int P = this.GetPartCountOnStock(aStock);
            for (int J = 0; J < P; J++)
            {
                int F = this.GetPartIndexOnStock(aStock, J);
                double H;
                double H2;
                double G;
                double G2;
                string aID;
                int aSheet;
                bool R;
                ReportRow m;
                // Linear parts use the made-up width. The outputs land as length H, start angle
                // H2, end angle G and location G2, so Mirrored takes the rotated flag and
                // ShowSuffix the flipped flag. An empty ID falls back to the 1-based part number.
                if (aLinear)
                {
                    bool linFlip;
                    GetResultLinearPart(F, out aSheet, out H, out H2, out G, out G2, out R, out linFlip, out aID);
                    m = new ReportRow(H, SWidth);
                    m.SetStartX(G2);
                    m.SetLabel(string.IsNullOrEmpty(aID) ? (F + 1).ToString() : aID);
                    m.Mirrored = R;
                    m.ShowSuffix = linFlip;
                    m.Radius = CrossSection;
                    m.StartAngle = H2;
                    m.EndAngle = G;
                }
                else
                {
                    // Sheet parts give width H, height H2 and position G, G2; rotated parts are
                    // flipped before drawing.
                    GetResultPart(F, out aSheet, out H, out H2, out G, out G2, out R, out aID);
                    m = new ReportRow(H, H2);
                    m.SetStartX(G);
                    m.SetStartY(G2);
                    m.SetLabel(string.IsNullOrEmpty(aID) ? (F + 1).ToString() : aID);
                    if (R)
                    {
                        m.Flip();
                    }
                }
                m.SetKind(0);
                partGroup.AddShape(m);
            }
            RemainderGroup remainderGroup = new RemainderGroup();
            remainderGroup.SetAllowHide(!aLinear);
            cad.AddCommand(remainderGroup);
            remainderGroup.SetPriority(1);
            P = this.GetRemainingPartCountOnStock(aStock);
            for (int J = 0; J < P; J++)
            {
                // Remainders are labelled with their 1-based remainder index. In linear mode the
                // outputs are length H, location G and angle G2.
                int F = this.GetRemainingPartIndexOnStock(aStock, J);
                double H;
                double H2;
                double G;
                double G2;
                int aSheet;
                ReportRow m;
                if (aLinear)
                {
                    this.GetRemainingLinearPart(F, out aSheet, out H, out G, out G2);
                    m = new ReportRow(H, SWidth);
                    m.SetLabel((F + 1).ToString());
                    m.SetStartX(G);
                    m.StartAngle = G2;
                    m.Radius = CrossSection;
                }
                else
                {
                    this.GetRemainingPart(F, out aSheet, out H, out H2, out G, out G2);
                    m = new ReportRow(H, H2);
                    m.SetLabel((F + 1).ToString());
                    m.SetStartX(G);
                    m.SetStartY(G2);
                }
                m.SetKind(0);
                remainderGroup.AddShape(m);
            }
            // The drawing calls run in this order: a first pass, then the viewport is set to the
            // pixel area, then init and execute, and only after that the draw into the bitmap's
            // device context.
            cad.CutG_Draw();
            cad.Viewport().SetDisplayArea(new Rectangle(0, 0, Lx - 1, Ly - 1));
            // World units per pixel, taken along the side that needs more, so the image fits Lx × Ly.
            cad.Viewport().SetPixelSize(Math.Max(SLength / Lx, SWidth / Ly));
            cad.CutG_DrawInit();
            cad.CutG_DrawExecute();
            using (Bitmap img = new Bitmap(Lx, Ly))
            {
                using (Graphics g = Graphics.FromImage(img))
                {
                    // The device context is released in finally, so the Graphics object never
                    // keeps it if drawing throws. The PNG is saved only after the release.
                    IntPtr hdc = g.GetHdc();
                    try
                    {
                        cad.CutG_Draw(hdc);
                    }
                    finally
                    {
                        g.ReleaseHdc(hdc);
                    }
                }
                img.Save(aImageFileName, System.Drawing.Imaging.ImageFormat.Png);
            }
            return true;
        }

        public bool CreateStockImage(int aStock, string aImageFileName)
        {
            return CreateStockImage(aStock, aImageFileName, 1000);
        }

        #region Import/Export
        /// <summary>
        /// Builds the stock rows and part rows shared by the DXF and CSV exports by walking each
        /// layout's stock range. Each row's kind holds its stock index, which is what ties a part
        /// to its stock.
        /// </summary>
        private void GetExportList(out SortableItemList aStocks, out SortableItemList aParts, bool aIncludePartIDs)
        {
            aParts = new SortableItemList();
            aStocks = new SortableItemList();
            int j; int p;
            ReportRow rec;
            ReportRow recP;
            double w;
            double h;
            double x;
            double y;
            bool active;
            bool rotated;
            int fs;
            int fc;
            int fp;
            int s;
            int sheet;
            string id;
            for (int f = 0; f < LayoutCount; f++)
            {//For each layout
                if (GetLayoutInfo(f, out fs, out fc))
                {//Stock index and count in layout
                    for (j = fs; j < (fs + fc); j++)
                    {//For each stock
                        GetStockInfo(j, out w, out h, out active);
                        // Inactive stocks are skipped together with their parts.
                        if (active)
                        {//Only used stocks are exported
                            rec = new ReportRow(w, h);
                            rec.SetKind(j);
                            aStocks.Add(rec);

                            fp = GetPartCountOnStock(j);
                            for (p = 0; p < fp; p++)
                            {//For each part on stock
                                s = GetPartIndexOnStock(j, p);
                                if (GetResultPart(s, out sheet, out w, out h, out x, out y, out rotated, out id))
                                {//Result info of part                                    
                                    recP = new ReportRow(w, h);
                                    recP.SetStartX(x);
                                    recP.SetStartY(y);
                                    // A missing ID becomes the 1-based input index; with
                                    // aIncludePartIDs off, the label is blank either way.
                                    if (String.IsNullOrEmpty(id))
                                    {//Empty ID
                                        id = (s + 1).ToString();
                                    }
                                    recP.SetLabel(aIncludePartIDs ? id : String.Empty);
                                    recP.SetVisible(true);
                                    recP.SetKind(j);//Reference the stock as the user
                                    if (rotated)
                                    {
                                        recP.Flip();
                                    }
                                    aParts.Add(recP);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same walk as GetExportList, but it collects cuts. Each cut becomes a row sized by end
        /// minus start, so a horizontal cut has zero height.
        /// </summary>
        private void GetExportCutList(out SortableItemList aStocks, out SortableItemList aParts, bool aIncludeCutNo)
        {
            aParts = new SortableItemList();
            aStocks = new SortableItemList();
            int j, c, s, st, fs, fc;
            ReportRow rec, recC;
            double w, h, x, y, x2, y2;
            bool active;
            for (int f = 0; f < LayoutCount; f++)
            {//For each layout
                if (GetLayoutInfo(f, out fs, out fc))
                {//Stock index and count in layout
                    for (j = fs; j < (fs + fc); j++)
                    {//For each stock
                        GetStockInfo(j, out w, out h, out active);
                        if (active)
                        {//Only used stocks are exported
                            rec = new ReportRow(w, h);
                            rec.SetKind(j);
                            aStocks.Add(rec);
                            // Cut numbers restart at 1 on each stock and run through the trim cuts
                            // first, then the normal cuts. Two trim cuts and three normal ones are
                            // numbered 1 to 5.
                            c = 1;

                            st = GetStockTrimCutCount(j);
                            for (s = 0; s < st; s++)
                            {//Each trim cut
                                if (GetStockTrimCut(j, s, out x, out y, out x2, out y2))
                                {
                                    recC = new ReportRow((x2 - x), (y2 - y));
                                    recC.SetStartX(x);
                                    recC.SetStartY(y);
                                    recC.SetLabel(aIncludeCutNo ? c.ToString() : String.Empty);
                                    recC.SetKind(j);//Reference the stock as the user
                                    aParts.Add(recC);
                                    c++;

                                }
                            }
                            st = GetStockCutCount(j);
                            for (s = 0; s < st; s++)
                            {//Each normal cut
                                if (GetStockCut(j, s, out x, out y, out x2, out y2))
                                {
                                    recC = new ReportRow((x2 - x), (y2 - y));
                                    recC.SetStartX(x);
                                    recC.SetStartY(y);
                                    recC.SetLabel(aIncludeCutNo ? c.ToString() : String.Empty);
                                    recC.SetKind(j);//Reference the stock as the user
                                    aParts.Add(recC);
                                    c++;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes an old file first and returns false if that fails. Otherwise the exporter writes
        /// into a newly created file, which is closed when the block ends.
        /// </summary>
        private bool ExportList(string aFileName, CultureSettings aExporter)
        {
            if (File.Exists(aFileName))
            {//Delete old file
                try
                {
                    File.Delete(aFileName);
                }
                catch
                {
                    return false;
                }
            }
            using (FileStream export = new FileStream(aFileName, FileMode.Create))
            {
                aExporter.Write(export);
            }
            return true;
        }

        /// <summary>
        /// The first list filled holds the stocks, so listPan gets the stock rows and cuts gets the
        /// part rows. The writer is built from the stocks and then given the parts.
        /// </summary>
        public bool ExportToDXF(string aFileName, bool aIncludePartIDs)
        {
            SortableItemList cuts;
            SortableItemList listPan;
            GetExportList(out listPan, out cuts, aIncludePartIDs);
            ReportWriter export = new ReportWriter(listPan);
            export.Write(cuts);
            return ExportList(aFileName, export);
        }
        
        /// <summary>
        /// Writes cut lines per stock; aIncludeStockPanel goes to the builder together with the
        /// stock rows.
        /// </summary>
        public bool ExportCutsToDXF(string aFileName, bool aIncludeCutNumber, bool aIncludeStockPanel)
        {
            SortableItemList cuts = new SortableItemList();
            SortableItemList listPan = new SortableItemList();
            GetExportCutList(out listPan, out cuts, aIncludeCutNumber);
            GridRowBuilder export = new GridRowBuilder(listPan, (aIncludeStockPanel));
            export.Write(cuts);
            return ExportList(aFileName, export);
        }

        /// <summary>
        /// CSV export always includes part labels.
        /// </summary>
        public bool ExportToCSV(string aFileName)
        {
            SortableItemList cuts;
            SortableItemList listPan;
            GetExportList(out listPan, out cuts, true);
            CsvExporter export = new CsvExporter(listPan);
            export.Write(cuts);
            return ExportList(aFileName, export);
        }

        /// <summary>
        /// Counts the cuts recorded for one input part in the last result. Returns 0 when there is
        /// no result or the part is unknown.
        /// </summary>
        public int GetPartCutsCount(int aPart)
        {
            int p = Inp2ResPartIndex(aPart);
            if ((Manager.LastResult() != null) && (p >= 0) && (p < Manager.LastResult().Count()))
            {
                return Manager.LastResult().CutCount(p);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Outputs start at -1 and zeros so a false return leaves them defined. The part is
        /// translated to its result index, and aCut must be below GetPartCutsCount. The stock
        /// returned is the sheet the part sits on.
        /// </summary>
        public bool GetPartCut(int aPart, int aCut, out int aStock, out double aStart_X, out double aStart_Y, out double aEnd_X, out double aEnd_Y)
        {
            aStock = -1;
            aStart_X = 0;
            aStart_Y = 0;
            aEnd_X = 0;
            aEnd_Y = 0;
            int p = Inp2ResPartIndex(aPart);
            if ((Manager.LastResult() == null) || (p < 0) || (p >= Manager.LastResult().Count()))
            {//Invalid part index
                return false;
            }
            if (aCut >= GetPartCutsCount(aPart))
            {//Invalid Cut for part
                return false;
            }
            //Valid Part index and cut index            
            aStock = Manager.LastResult().Sheet(p);            
            Point2D P1 = new Point2D(0, 0);
            Point2D P2 = new Point2D(0, 0);
            Manager.LastResult().GetCut(p, aCut, ref P1, ref P2);
            aStart_X = P1.X; 
            aStart_Y = P1.Y;
            aEnd_X = P2.X;
            aEnd_Y = P2.Y;
            return true;
        }

        /// <summary>
        /// Reads the same linear cut list as GetLinearCutsCount.
        /// </summary>
        public int GetCutsCount()
        {
            return Manager.Solver().LinearCuts().GetTotalCount();
        }

        public bool GetCut(int aCut, out int aStock, out double aStart_X, out double aStart_Y, out double aEnd_X, out double aEnd_Y)
        {
            bool found = Manager.Solver().LinearCuts().TryLocateBounds(aCut, out aStock, out aStart_X, out aStart_Y, out aEnd_X, out aEnd_Y);
            // Row keeps width and height; the callers take end points.
            aEnd_X += aStart_X;
            aEnd_Y += aStart_Y;
            return found;
        }

        /// <summary>
        /// Normal cuts on one stock, counted from the linear cut list.
        /// </summary>
        public int GetStockCutCount(int aStock)
        {
            return Manager.Solver().LinearCuts().GetItemCount(aStock);
        }

        public bool GetStockCut(int aStock, int aCut, out double aStart_X, out double aStart_Y, out double aEnd_X, out double aEnd_Y)
        {
            bool found = Manager.Solver().LinearCuts().TryGetBounds(aStock, aCut, out aStart_X, out aStart_Y, out aEnd_X, out aEnd_Y);
            // Row keeps width and height; the callers take end points.
            aEnd_X += aStart_X;
            aEnd_Y += aStart_Y;
            return found;
        }

        /// <summary>
        /// Trim cuts come from a separate cache, not from the linear cut list used by
        /// GetStockCutCount.
        /// </summary>
        public int GetStockTrimCutCount(int aStock)
        {
            return Manager.CalcCache().GetItemCount(aStock);
        }

        public bool GetStockTrimCut(int aStock, int aCut, out double aStart_X, out double aStart_Y, out double aEnd_X, out double aEnd_Y)
        {
            bool found = Manager.CalcCache().TryGetBounds(aStock, aCut, out aStart_X, out aStart_Y, out aEnd_X, out aEnd_Y);
            // Row keeps width and height; the callers take end points.
            aEnd_X += aStart_X;
            aEnd_Y += aStart_Y;
            return found;
        }

        /// <summary>
        /// Each setting property forwards straight to StockTask, the object shared with the solver,
        /// and takes effect on the next run.
        /// </summary>
        public double SawWidth
        {
            get { return StockTask.GetSawWidth(); }
            set { StockTask.SetSawWidth(value); }
        }

        public double TrimLeft
        {
            get { return StockTask.GetTrimLeft(); }
            set { StockTask.SetTrimLeft(value); }
        }

        public double TrimTop
        {
            get { return StockTask.GetTrimTop(); }
            set { StockTask.SetTrimTop(value); }
        }

        public double TrimRight
        {
            get { return StockTask.GetTrimRight(); }
            set { StockTask.SetTrimRight(value); }
        }

        public double TrimBottom
        {
            get { return StockTask.GetTrimBottom(); }
            set { StockTask.SetTrimBottom(value); }
        }

        public bool CompleteMode
        {
            get { return StockTask.GetCompleteMode(); }
            set { StockTask.SetCompleteMode(value); }
        }

        public double WasteSizeMin
        {
            get { return StockTask.GetWasteSizeMin(); }
            set { StockTask.SetWasteSizeMin(value); }
        }

        /// <summary>
        /// Stored as 100 when on and 0 when off; any positive stored value reads back as true.
        /// </summary>
        public bool UseLayoutMinimization
        {
            get { return StockTask.GetMinimizeLayout() > 0; }
            set
            {
                if (value)
                {
                    StockTask.SetMinimizeLayout(100);
                }
                else
                {
                    StockTask.SetMinimizeLayout(0);
                }
            }
        }

        public int MaxLayoutSize
        {
            get { return StockTask.GetMaxLayoutSize(); }
            set { StockTask.SetMaxLayoutSize(value); }
        }

        public int MaxCutLevel
        {
            get { return StockTask.GetMaxCutLevel(); }
            set { StockTask.SetMaxCutLevel(value); }
        }

        public double CrossSection
        {
            get { return StockTask.GetCrossSection(); }
            set { StockTask.SetCrossSection(value); }
        }

        public bool LinearAllowRotate
        {
            get { return StockTask.GetLinearAllowRotate(); }
            set { StockTask.SetLinearAllowRotate(value); }
        }

        public bool LinearAllowFlipping
        {
            get { return StockTask.GetLinearAllowFlipping(); }
            set { StockTask.SetLinearAllowFlipping(value); }
        }

        public bool LinearExactAngle
        {
            get { return StockTask.GetLinearExactAngle(); }
            set { StockTask.SetLinearExactAngle(value); }
        }

        public bool MinimizeSheetRotation
        {
            get { return StockTask.GetMinimizeSheetRotation(); }
            set { StockTask.SetMinimizeSheetRotation(value); }
        }

        public int LinearMaxSizePerStock
        {
            get { return StockTask.GetLinearMaxSizePerStock(); }
            set { StockTask.SetLinearMaxSizePerStock(value); }
        }

        public double LinearMaxSizePerStockThreshold
        {
            get { return StockTask.GetLinearMaxSizePerStockThreshold(); }
            set { StockTask.SetLinearMaxSizePerStockThreshold(value); }
        }

        /// <summary>
        /// Clamped to 0..6: for example, 9 is stored as 6 and -2 as 0.
        /// </summary>
        public int MaxDecimalPoint
        {
            get { return StockTask.MaxDecimalPoint; }
            set
            {
                if (value < 0)
                {
                    StockTask.MaxDecimalPoint = 0;
                }
                else if (value > 6)
                {
                    StockTask.MaxDecimalPoint = 6;
                }
                else
                {
                    StockTask.MaxDecimalPoint = value;
                }
            }
        }

        public bool UseLargeStockFirst
        {
            get { return StockTask.GetUseLargeStockFirst(); }
            set { StockTask.SetUseLargeStockFirst(value); }
        }

        /// <summary>
        /// Before a run the solver has no items, so the total ordered in the settings is returned;
        /// after a run, the solver's item count is returned.
        /// </summary>
        public int PartCount
        {
            get
            {
                if (Manager.Items().GetCount() == 0)
                {
                    return StockTask.Orders().Total();
                }
                else
                {
                    return Manager.Items().GetCount();
                }
            }
        }

        public int RemainingPartCount
        {
            get { return Manager.SecondaryItems().GetCount(); }
        }

        public int StockCount
        {
            get { return Manager.Layout().SheetCount(); }
        }

        /// <summary>
        /// Taken from the solver's LayoutCount(), while the LayoutCount property below counts
        /// snapshots.
        /// </summary>
        public int UsedStockCount
        {
            get { return Manager.LayoutCount(); }
        }

        /// <summary>
        /// Same value as StockCount; UsedLinearStockCount likewise returns UsedStockCount.
        /// </summary>
        public int LinearStockCount
        {
            get { return Manager.Layout().SheetCount(); }
        }

        public int UsedLinearStockCount
        {
            get { return UsedStockCount; }
        }

        public int LayoutCount
        {
            get { return Manager.Snapshots().Count; }
        }

        /// <summary>
        /// The solver limits set from the license levels in the constructor and in the key setters.
        /// </summary>
        public int MaxPartSizes
        {
            get { return Manager.MaxPairCount(); }
        }

        public int MaxSizeSizes
        {
            get { return Manager.MaxSecondaryPairCount(); }
        }

        public double ElapsedTime
        {
            get { return Manager.ElapsedSeconds(); }
        }

        public int PlacedPartCount
        {
            get { return Manager.SegmentCount(); }
        }

        public string Version
        {
            get { return StringTable.GetString(-142441775); }
        }
        #endregion
        #endregion
    }
}
