/*
 * Declares the late-bound COM automation interface of the cutting engine. Its members are grouped
 * by DispId range: 100s for clearing and licensing, 200s for adding parts, stocks and cut
 * direction, 300s for execution, 400s for result queries, images and exports, 500s for settings,
 * and 600s for read-only counters and the version. Clients reach members by these numbers, so each
 * number must stay unique and unchanged once clients use it.
 */
using System;
using System.Runtime.InteropServices;

namespace CutGLib
{
    /// <summary>
    /// InterfaceIsIDispatch exposes the members only through IDispatch, so callers go through
    /// Invoke with a DispId instead of a vtable slot. Declaration order therefore doesn't matter to
    /// clients, but the DispIds and the interface Guid do: a changed Guid makes this a different
    /// interface to registered clients.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("A1167124-26D5-4D6F-988E-C072B9321705")]
    public interface _CutEngine
    {
		[DispId(101)]
		void Clear();

		[DispId(102)]
		String ComputerHardwareCode();

		[DispId(103)]
		void SetComputerLicenseKey(String aLicenseKey);

		/// <summary>
		/// DispIds 105 and 106 are declared before 104, which shows that numbers need not follow
		/// source order; only their values are part of the contract.
		/// </summary>
		[DispId(105)]
		Boolean LoadRegisteredComputerLicenseKey();

		[DispId(106)]
		void RegisterComputerLicenseKey(String aHardwareCode, String aLicenseKey);

		[DispId(104)]
		void SetSiteLicenseKey(String aLicenseKey);

		[DispId(502)]
		Double SawWidth { get; set; }

		[DispId(503)]
		Double TrimLeft { get; set; }

		[DispId(504)]
		Double TrimTop { get; set; }

		[DispId(505)]
		Double TrimRight { get; set; }

		[DispId(506)]
		Double TrimBottom { get; set; }

		[DispId(507)]
		Boolean CompleteMode { get; set; }

		[DispId(508)]
		Double WasteSizeMin { get; set; }

		[DispId(509)]
		Boolean UseLayoutMinimization { get; set; }

        /// <summary>
        /// The settings range continues from 510, and 519 is declared after 513, so a new setting
        /// needs an unused number in this range, not the next position in the file.
        /// </summary>
        [DispId(510)]
        Int32 MaxCutLevel { get; set; }

        [DispId(511)]
        Double CrossSection { get; set; }

        [DispId(512)]
        Boolean LinearAllowRotate { get; set; }

        [DispId(513)]
        Boolean LinearExactAngle { get; set; }

        [DispId(519)]
        Boolean LinearAllowFlipping { get; set; }

        [DispId(514)]
        Boolean MinimizeSheetRotation { get; set; }

        [DispId(515)]
        int MaxLayoutSize { get; set; }

        [DispId(516)]
        int LinearMaxSizePerStock { get; set; }

        [DispId(517)]
        double LinearMaxSizePerStockThreshold { get; set; }

        [DispId(518)]
        int MaxDecimalPoint { get; set; }

		/// <summary>
		/// COM can't overload by name, so each of the five AddPart overloads has its own DispId,
		/// 201 to 205. When exported to a type library, the later overloads get suffixed names, and
		/// script clients may need those names.
		/// </summary>
		[DispId(201)]
		Boolean AddPart(Double AWidth, Double AHeight, Int32 aCount, Boolean ARotatable);

		[DispId(202)]
		Boolean AddPart(Double AWidth, Double AHeight, Boolean ARotatable);

		[DispId(203)]
		Boolean AddPart(Double AWidth, Double AHeight, Int32 aCount);

		[DispId(204)]
		Boolean AddPart(Double AWidth, Double AHeight);

		[DispId(205)]
        Boolean AddPart(Double AWidth, Double AHeight, Int32 aCount, Boolean ARotatable, String aID);

		/// <summary>
		/// The parameterless cut-direction setters and their Boolean overloads use separate numbers
		/// (210 with 238, 211 with 239), so adding an overload never reuses the original's DispId.
		/// </summary>
		[DispId(210)]
		void SetVerticalCutDirection();

        [DispId(238)]
        void SetVerticalCutDirection(Boolean aRollMode);

		[DispId(211)]
		void SetHorizontalCutDirection();

        [DispId(239)]
        void SetHorizontalCutDirection(Boolean aRollMode);

		[DispId(212)]
		void SetAutoCutDirection();

		/// <summary>
		/// The AddStock and AddLinearStock overloads each add one more argument on top of a shorter
		/// form, and each gets its own DispId.
		/// </summary>
		[DispId(220)]
		Boolean AddStock(Double AWidth, Double AHeight, Int32 aCount);

		[DispId(221)]
		Boolean AddStock(Double AWidth, Double AHeight);

		[DispId(222)]
		Boolean AddStock(Double AWidth, Double AHeight, Int32 aCount, String aID);

		[DispId(223)]
		Boolean AddStock(Double AWidth, Double AHeight, Int32 aCount, String aID, Boolean aWaste);

		/// <summary>
		/// The linear-part overloads use 230, 231 and 234 to 236. The angle-taking forms sit at 234
		/// and 236, after the stock numbers 232 and 233.
		/// </summary>
		[DispId(230)]
		Boolean AddLinearPart(Double ALength, Int32 aCount);

		[DispId(231)]
		Boolean AddLinearPart(Double ALength);

        [DispId(234)]
        Boolean AddLinearPart(Double ALength, Int32 aCount, Double aAngleStart, Double aAngleEnd);

		[DispId(235)]
		Boolean AddLinearPart(Double ALength, Int32 aCount, String aID);

        [DispId(236)]
        Boolean AddLinearPart(Double ALength, Int32 aCount, Double aAngleStart, Double aAngleEnd, String aID);

		[DispId(232)]
		Boolean AddLinearStock(Double ALength, Int32 aCount);

		[DispId(233)]
		Boolean AddLinearStock(Double ALength);

		[DispId(237)]
		Boolean AddLinearStock(Double ALength, Int32 aCount, String aID);

		[DispId(240)]
		Boolean AddLinearStock(Double ALength, Int32 aCount, String aID, Boolean aWaste);

		[DispId(301)]
		String Execute();

		/// <summary>
		/// The progress callback type comes from CommonLib, so this interface depends on that
		/// assembly being available to COM clients.
		/// </summary>
		[DispId(303)]
		String Execute(CommonLib.OnCalcState aCalcStateEvent);

		[DispId(302)]
		String ExecuteLinear();

		[DispId(304)]
		String ExecuteLinear(CommonLib.OnCalcState aCalcStateEvent);

		/// <summary>
		/// The 600s properties have getters only, so late-bound callers can read these counters but
		/// can't assign to them.
		/// </summary>
		[DispId(601)]
		Int32 PartCount { get; }

		[DispId(602)]
		Int32 RemainingPartCount { get; }

		[DispId(603)]
		Int32 StockCount { get; }

		[DispId(604)]
		Int32 UsedStockCount { get; }

		[DispId(605)]
		Int32 LinearStockCount { get; }

		[DispId(606)]
		Int32 UsedLinearStockCount { get; }

		[DispId(607)]
		Int32 LayoutCount { get; }

		[DispId(608)]
		Double ElapsedTime { get; }

		[DispId(609)]
		Int32 PlacedPartCount { get; }

		/// <summary>
		/// Most 400s query methods return Boolean and pass their data through out parameters. Over
		/// IDispatch these are by-reference arguments, so a late-bound caller must pass variables,
		/// not literal values.
		/// </summary>
		[DispId(401)]
		Boolean GetLayoutInfo(Int32 aLayout, out Int32 aFirstStock, out Int32 aStockCount);

        [DispId(433)]
        Double GetLayoutFillRatio(Int32 aLayout);

        /// <summary>
        /// This GetLinearCut overload adds an angle output and uses 417, while the shorter form
        /// declared later uses 411. Both numbers must stay distinct.
        /// </summary>
        [DispId(417)]
        Boolean GetLinearCut(Int32 aCut, out Int32 aStock, out Double aLocation, out Double aAngle);

        [DispId(415)]
        Boolean GetLinearStockCut(Int32 aStock, Int32 aCut, out Double aLocation, out Double aAngle);

        [DispId(402)]
        Int32 GetPartCountOnStock(Int32 aStock);

		[DispId(403)]
		Int32 GetPartIndexOnStock(Int32 aStock, Int32 aPart);

		[DispId(404)]
		Int32 GetRemainingPartCountOnStock(Int32 aStock);

		[DispId(405)]
		Int32 GetRemainingPartIndexOnStock(Int32 aStock, Int32 aPart);

		[DispId(410)]
		Int32 GetLinearCutsCount();

		[DispId(411)]
		Boolean GetLinearCut(Int32 aCut, out Int32 aStock, out Double aLocation);

		[DispId(412)]
		Boolean GetResultLinearPart(Int32 aPart, out Int32 aStock, out Double aLength, out Double aLocation);

		[DispId(419)]
		Boolean GetResultLinearPart(Int32 aPart, out Int32 aStock, out Double aLength, out Double aLocation, out String aID);

        /// <summary>
        /// The angle-and-flip forms of GetResultLinearPart take 416 and 426, while the plain forms
        /// take 412 and 419. Each form is reached only through its own number.
        /// </summary>
        [DispId(416)]
        Boolean GetResultLinearPart(Int32 aPart, out Int32 aStock, out Double aLength, out Double aAngleStart, out Double aAngleEnd, out Double aLocation, out Boolean aRotated, out Boolean aFlipped);

        [DispId(426)]
        Boolean GetResultLinearPart(Int32 aPart, out Int32 aStock, out Double aLength, out Double aAngleStart, out Double aAngleEnd, out Double aLocation, out Boolean aRotated, out Boolean aFlipped, out String aID);

		[DispId(413)]
		Boolean GetRemainingLinearPart(Int32 aPart, out Int32 aStock, out Double aLength, out Double aLocation);

		[DispId(418)]
		Boolean GetRemainingLinearPart(Int32 aPart, out Int32 aStock, out Double aLength, out Double aLocation, out Double aAngle);

		[DispId(414)]
		Boolean GetLinearStockInfo(Int32 aStock, out Double aLength, out Boolean aActive);

		[DispId(432)]
		Boolean GetLinearStockInfo(Int32 aStock, out Double aLength, out Boolean aActive, out String aID);

		[DispId(420)]
		Boolean GetResultPart(Int32 aPart, out Int32 aStock, out Double aWidth, out Double aHeight, out Double aX, out Double aY, out Boolean aRotated);

		[DispId(423)]
		Boolean GetResultPart(Int32 aPart, out Int32 aStock, out Double aWidth, out Double aHeight, out Double aX, out Double aY, out Boolean aRotated, out String aID);

		[DispId(421)]
		Boolean GetRemainingPart(Int32 aPart, out Int32 aStock, out Double aWidth, out Double aHeight, out Double aX, out Double aY);

		[DispId(422)]
		Boolean GetStockInfo(Int32 aStock, out Double aWidth, out Double aHeight, out Boolean aActive);

		[DispId(429)]
		Boolean GetStockInfo(Int32 aStock, out Double aWidth, out Double aHeight, out Boolean aActive, out String aID);

		/// <summary>
		/// Each image method has a form with an explicit maximum size and one without; the two take
		/// separate DispIds in the 420s and 450s.
		/// </summary>
		[DispId(424)]
		Boolean CreateStockImage(Int32 aStock, String aImageFileName, Int32 aMaxSize);

		[DispId(425)]
		Boolean CreateStockImage(Int32 aStock, String aImageFileName);

		[DispId(454)]
		Boolean CreateLinearStockImage(Int32 aStock, String aImageFileName, Int32 aMaxSize);

		[DispId(455)]
		Boolean CreateLinearStockImage(Int32 aStock, String aImageFileName);

		[DispId(427)]
		Boolean ExportToDXF(String aFileName, Boolean aIncludePartIDs);

        [DispId(456)]
        Boolean ExportCutsToDXF(String aFileName, Boolean aIncludeCutNumber, Boolean aIncludeStockPanel);

		[DispId(428)]
		Boolean ExportToCSV(String aFileName);

		[DispId(430)]
		Int32 GetPartCutsCount(Int32 aPart);

		[DispId(431)]
		Boolean GetPartCut(Int32 aPart, Int32 aCut, out Int32 aStock, out Double aStart_X, out Double aStart_Y, out Double aEnd_X, out Double aEnd_Y);

		[DispId(440)]
		Int32 GetCutsCount();

		[DispId(441)]
		Boolean GetCut(Int32 aCut, out Int32 aStock, out Double aStart_X, out Double aStart_Y, out Double aEnd_X, out Double aEnd_Y);

		[DispId(450)]
		Int32 GetStockCutCount(Int32 aStock);

		[DispId(451)]
		Boolean GetStockCut(Int32 aStock, Int32 aCut, out Double aStart_X, out Double aStart_Y, out Double aEnd_X, out Double aEnd_Y);

		[DispId(452)]
		Int32 GetStockTrimCutCount(Int32 aStock);

		[DispId(453)]
		Boolean GetStockTrimCut(Int32 aStock, Int32 aCut, out Double aStart_X, out Double aStart_Y, out Double aEnd_X, out Double aEnd_Y);

		/// <summary>
		/// Version takes the separate number 620, away from the 601 to 609 counter block.
		/// </summary>
		[DispId(620)]
		String Version { get; }
    }  
}
