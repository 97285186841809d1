/*
 * Holds integer signal identifiers grouped into public static arrays. Many lists come in pairs
 * whose names differ by an Ms or Multi prefix, and a few are built from T4P and T4 enum values
 * instead of literals. The arrays are plain data: nothing here selects among them or checks the
 * numbers.
 */
using CalroVex.InstrumentSupport;


/************************************************
 *                  
 *PLEASE DO NOT CHANGE ORDER OF THE SIGNALS !!!!
 *
 ***************************************************/
namespace CalroVex.InstrumentMercuryDsc.ProcedureClasses
{
    public static class SignalLists
    {

        /// <summary>
        /// Each field is one array instance shared by every reader, so an element changed at
        /// runtime is changed for every user of that list.
        /// </summary>
        public static int[] FundamentalListCommon =
            {
                224, 76, 90, 99, 94, 30, 222, 3, 228, 18, 6, 579, 214,
            };

        public static int[] FundamentalMultiListCommon =
            {
                224, 30, 591, 222, 3, 228, 18, 6, 448, 449, 450, 445, 446, 447,
            };

        /// <summary>
        /// Enum casts tie the identifier to the enum member, so a change to the enum's underlying
        /// value changes this list with no edit here.
        /// </summary>
        public static int[] T4PFundamental =
            {
                (int)T4PStandardSignalEnum.TorqueTotal,//86
            };

        public static int[] ExtendedSignalsCommon =
        {
            32, 15, 10, 27, 70, 226, 225, 223, 235, 257, 265,
        };
        public static int[] MsExtendedSignalsCommon =
        {
            372, 377, 382, 351, 293, 10, 412, 461, 462, 463, 226,
            225, 223, 235, 257, 265, 458, 459, 460, 359, 364, 369,
        };

        public static int[] ExtendedT4PSignals =
        {
            (int)T4PStandardSignalEnum.AxialPosition,//60
            (int)T4PStandardSignalEnum.PositionAmplitude,//87
            (int)T4PStandardSignalEnum.StressAmplitude,//85
        };

        public static int[] ExtendedT4Signals =
{
            (int)T4StandardSignalEnum.AxialPosition,//58
            (int)T4StandardSignalEnum.RotationalPosition,//64
        };

        public static int[] ExtendedT1Signals =
{
            59, 63,
        };

        public static int[] ModulatedBasicSignals =
        {
            93, 92, 301, 300, 296, 297,
        };

        public static int[] MsModulatedBasicSignals =
        {
            511, 512, 513, 508, 509, 510, 523, 524, 525,
            517, 518, 519, 526, 527, 528, 539, 540, 541,
        };

        public static int[] ModulatedExtendedSignals =
        {
             298, 299,
        };

        public static int[] MsModulatedExtendedSignals =
        {
            582, 583, 584, 520, 521, 522, 514, 515, 516,
        };

        /// <summary>
        /// Some identifiers occur more than once in this list, such as 293, so code that counts or
        /// indexes the list sees each occurrence.
        /// </summary>
        public static int[] MsManufacturingSignals =
        {
            9, 10, 293, 30, 224, 226, 222, 410, 18, 228, 225, 53, 3, 265, 6, 257, 235, 48, 24,
            448, 449, 450, 445, 446, 447, 465, 467, 469, 461, 462, 463,
            387, 388, 394, 395, 401, 402, 408, 409, 73,
            437, 440, 443, 438, 441, 444,
            310, 311, 312, 313, 350, 351, 352, 353, 354, 293, 8,
            533, 534, 535, 561, 562, 563, 359, 364, 369,
        };

        /// <summary>
        /// This list also repeats values, with 293 and 24 each appearing twice.
        /// </summary>
        public static int[] ManufacturingSignals =
        {
            9, 10, 293, 30, 224, 76, 226, 70, 27, 43, 71, 74, 50, 69, 45, 42, 18, 73, 44,
            228, 225, 53, 3, 80, 87, 60, 68, 64, 58, 39, 63, 59, 90, 85, 86,
            265, 6, 257, 235, 48, 24, 95, 94, 29, 15, 28, 32, 98, 99, 34, 222,
            293, 24, 291, 292, 33, 8, 211, 295,
        };
    }
}
