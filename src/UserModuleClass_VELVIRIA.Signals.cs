/*
 * Declares the index of every signal and the field that holds it. Indices are counted separately
 * for each kind of signal: digital inputs 0 to 3, analog and serial inputs together 0 to 12,
 * digital outputs 0 to 3, and analog and serial outputs together 0 to 48. Each array takes a run
 * of consecutive indices from its base, which LogosSplusInitialize registers as the base plus 0 to
 * 7, or 0 to 8 for preset names. Two signals of the same kind must not share an index.
 */
using Crestron;
using Crestron.Logos.SplusLibrary;
using Crestron.Logos.SplusObjects;
using Crestron.SimplSharp;
using Amib.Threading;
using UserModule_VELVIRIA;

namespace UserModule_VELVIRIA
{
    public partial class UserModuleClass_VELVIRIA
    {
        const uint CONNECTED__DOLLAR____DigitalInput__ = 0;
        const uint STARTUPPROCEDURE__DOLLAR____DigitalInput__ = 1;
        const uint SEND_QUERY__DOLLAR____DigitalInput__ = 2;
        const uint SEND_COMMAND__DOLLAR____DigitalInput__ = 3;
        /// <summary>
        /// Analog and serial inputs share this numbering, so the two string inputs and RX follow
        /// the two analog inputs.
        /// </summary>
        const uint NEW_BATH_DEPTH__DOLLAR____AnalogSerialInput__ = 0;
        const uint NEW_BATH_TEMP__DOLLAR____AnalogSerialInput__ = 1;
        const uint FRAME_COMMAND__DOLLAR____AnalogSerialInput__ = 2;
        const uint FRAME_PARAMETER__DOLLAR____AnalogSerialInput__ = 3;
        const uint RX__DOLLAR____AnalogSerialInput__ = 4;
        /// <summary>
        /// Base of the eight dispenser inputs, which take indices 5 to 12, so no other analog or
        /// serial input may use that range.
        /// </summary>
        const uint NEW_BATH_DISP__DOLLAR____AnalogSerialInput__ = 5;
        /// <summary>
        /// Digital outputs have their own numbering, starting again at 0.
        /// </summary>
        const uint PRESENCE_DETECTED__DOLLAR____DigitalOutput__ = 0;
        const uint PLUG_CLOSED__DOLLAR____DigitalOutput__ = 1;
        const uint PRESETSAVED__DOLLAR____DigitalOutput__ = 2;
        const uint RECONNECT__DOLLAR____DigitalOutput__ = 3;
        const uint CURRENT_TEMP_ANALOG__DOLLAR____AnalogSerialOutput__ = 0;
        const uint CURRENT_WATER_LEVEL_ANALOG__DOLLAR____AnalogSerialOutput__ = 1;
        const uint DESIRED_TEMP__DOLLAR____AnalogSerialOutput__ = 2;
        const uint DESIRED_DEPTH__DOLLAR____AnalogSerialOutput__ = 3;
        const uint BATH_DEPTH_ANIMATION_VALUE__DOLLAR____AnalogSerialOutput__ = 4;
        const uint BATHOMATIC_STATUS__DOLLAR____AnalogSerialOutput__ = 5;
        const uint SHOWER_STATUS__DOLLAR____AnalogSerialOutput__ = 6;
        const uint SHOWER_FLOW__DOLLAR____AnalogSerialOutput__ = 7;
        const uint SHOWER_TEMP__DOLLAR____AnalogSerialOutput__ = 8;
        const uint ACTIVE_PRESET_NR__DOLLAR____AnalogSerialOutput__ = 9;
        const uint PRESET_DESIRED_TEMP__DOLLAR____AnalogSerialOutput__ = 10;
        const uint PRESET_DESIRED_DEPTH__DOLLAR____AnalogSerialOutput__ = 11;
        /// <summary>
        /// TX is numbered among the analog outputs, between the preset depth and the text status
        /// outputs, because analog and serial outputs share one index space.
        /// </summary>
        const uint TX__DOLLAR____AnalogSerialOutput__ = 12;
        const uint BATHOMATIC_TEXT_STATUS__DOLLAR____AnalogSerialOutput__ = 13;
        const uint CURRENT_TEMP_STR__DOLLAR____AnalogSerialOutput__ = 14;
        const uint CURRENT_WATER_LEVEL_STR__DOLLAR____AnalogSerialOutput__ = 15;
        /// <summary>
        /// The output arrays take 16 to 23, 24 to 31, 32 to 39 and, with nine slots, 40 to 48. Each
        /// base is eight above the previous one, so that the ranges do not overlap.
        /// </summary>
        const uint VOLUME_DISPENSER__DOLLAR____AnalogSerialOutput__ = 16;
        const uint PRESET_VOLUME_DISPENSER__DOLLAR____AnalogSerialOutput__ = 24;
        const uint NAME_DISPENSER__DOLLAR____AnalogSerialOutput__ = 32;
        const uint PRESET_NAME__DOLLAR____AnalogSerialOutput__ = 40;
        
        /// <summary>
        /// These fields are filled in LogosSplusInitialize. CONNECTED__DOLLAR__ is only read, by
        /// the startup push handler and by WAITERRESEND_CallbackFn.
        /// </summary>
        Crestron.Logos.SplusObjects.DigitalInput CONNECTED__DOLLAR__;
        Crestron.Logos.SplusObjects.DigitalInput STARTUPPROCEDURE__DOLLAR__;
        Crestron.Logos.SplusObjects.DigitalInput SEND_QUERY__DOLLAR__;
        Crestron.Logos.SplusObjects.DigitalInput SEND_COMMAND__DOLLAR__;
        Crestron.Logos.SplusObjects.AnalogInput NEW_BATH_DEPTH__DOLLAR__;
        Crestron.Logos.SplusObjects.AnalogInput NEW_BATH_TEMP__DOLLAR__;
        Crestron.Logos.SplusObjects.StringInput FRAME_COMMAND__DOLLAR__;
        Crestron.Logos.SplusObjects.StringInput FRAME_PARAMETER__DOLLAR__;
        /// <summary>
        /// RX is a buffer input, so incoming text collects in it until the RX handler or the WAITER
        /// callback removes it.
        /// </summary>
        Crestron.Logos.SplusObjects.BufferInput RX__DOLLAR__;
        InOutArray<AnalogInput> NEW_BATH_DISP__DOLLAR__;
        Crestron.Logos.SplusObjects.DigitalOutput PRESENCE_DETECTED__DOLLAR__;
        Crestron.Logos.SplusObjects.DigitalOutput PLUG_CLOSED__DOLLAR__;
        Crestron.Logos.SplusObjects.DigitalOutput PRESETSAVED__DOLLAR__;
        Crestron.Logos.SplusObjects.DigitalOutput RECONNECT__DOLLAR__;
        Crestron.Logos.SplusObjects.AnalogOutput CURRENT_TEMP_ANALOG__DOLLAR__;
        Crestron.Logos.SplusObjects.AnalogOutput CURRENT_WATER_LEVEL_ANALOG__DOLLAR__;
        Crestron.Logos.SplusObjects.AnalogOutput DESIRED_TEMP__DOLLAR__;
        Crestron.Logos.SplusObjects.AnalogOutput DESIRED_DEPTH__DOLLAR__;
        Crestron.Logos.SplusObjects.AnalogOutput BATH_DEPTH_ANIMATION_VALUE__DOLLAR__;
        Crestron.Logos.SplusObjects.AnalogOutput BATHOMATIC_STATUS__DOLLAR__;
        Crestron.Logos.SplusObjects.AnalogOutput SHOWER_STATUS__DOLLAR__;
        Crestron.Logos.SplusObjects.AnalogOutput SHOWER_FLOW__DOLLAR__;
        Crestron.Logos.SplusObjects.AnalogOutput SHOWER_TEMP__DOLLAR__;
        Crestron.Logos.SplusObjects.AnalogOutput ACTIVE_PRESET_NR__DOLLAR__;
        Crestron.Logos.SplusObjects.AnalogOutput PRESET_DESIRED_TEMP__DOLLAR__;
        Crestron.Logos.SplusObjects.AnalogOutput PRESET_DESIRED_DEPTH__DOLLAR__;
        /// <summary>
        /// Every frame leaves through TX__DOLLAR__, which PROCESSCOMMAND, PROCESSRESPONSE and the
        /// RX handler write to.
        /// </summary>
        Crestron.Logos.SplusObjects.StringOutput TX__DOLLAR__;
        Crestron.Logos.SplusObjects.StringOutput BATHOMATIC_TEXT_STATUS__DOLLAR__;
        Crestron.Logos.SplusObjects.StringOutput CURRENT_TEMP_STR__DOLLAR__;
        Crestron.Logos.SplusObjects.StringOutput CURRENT_WATER_LEVEL_STR__DOLLAR__;
        InOutArray<AnalogOutput> VOLUME_DISPENSER__DOLLAR__;
        InOutArray<AnalogOutput> PRESET_VOLUME_DISPENSER__DOLLAR__;
        InOutArray<StringOutput> NAME_DISPENSER__DOLLAR__;
        InOutArray<StringOutput> PRESET_NAME__DOLLAR__;
        
    }
}
