/*
 * Provides a fixed set of named mode categories as string-valued objects, in the style of a
 * type-safe enum. The private constructor means instances come only from the static properties,
 * each carrying its string in Value and returning it from ToString, so a category can be used
 * wherever its text is needed.
 */
namespace Yorkie_Pro.Models
{
    public class ModeCategoryModule
    {
        private ModeCategoryModule(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
        /// <summary>
        /// Each getter builds a new instance, so two reads of one category are different objects;
        /// compare Value, not references.
        /// </summary>
        public static ModeCategoryModule WiFi { get { return new ModeCategoryModule("WiFi"); } }
        public static ModeCategoryModule WiFi_2_4 { get { return new ModeCategoryModule("WiFi_2_4"); } }
        public static ModeCategoryModule WiFi_5 { get { return new ModeCategoryModule("WiFi_5"); } }
        public static ModeCategoryModule BT { get { return new ModeCategoryModule("BT"); } }
        public static ModeCategoryModule BTLE { get { return new ModeCategoryModule("BTLE"); } }
        public static ModeCategoryModule Main { get { return new ModeCategoryModule("Main"); } }
        public static ModeCategoryModule Cell { get { return new ModeCategoryModule("Cell"); } }
        public static ModeCategoryModule FA { get { return new ModeCategoryModule("FA"); } }
        /// <summary>
        /// Some names differ from their strings: CellDF gives "Cell_DF", BTFreqMeas gives
        /// "BT_FreqMeas", and the FA_RSSI properties drop the FA_ prefix.
        /// </summary>
        public static ModeCategoryModule CellDF { get { return new ModeCategoryModule("Cell_DF"); } }
        public static ModeCategoryModule BTFreqMeas { get { return new ModeCategoryModule("BT_FreqMeas"); } }
        public static ModeCategoryModule FA_RSSI_SpectrumWatermark { get { return new ModeCategoryModule("RSSI_SpectrumWatermark"); } }
        public static ModeCategoryModule FA_RSSI_Spectrum { get { return new ModeCategoryModule("RSSI_Spectrum"); } }
        public static ModeCategoryModule FA_RSSI_Time { get { return new ModeCategoryModule("RSSI_Time"); } }
        public override string ToString()
        {
            return Value;
        }
    }
}
