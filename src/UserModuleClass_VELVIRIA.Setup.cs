/*
 * Holds the module's shared state and sets up its signals and handlers. LogosSplusInitialize
 * creates the two 255-character strings and registers each input and output under its index
 * constant. It then binds the two wait callbacks and subscribes the three push handlers and the RX
 * change handler. FunctionMain then sets RXOK and SENDOK, without which the RX handler ignores
 * every change and a drain loop would never send. The nested event and mutex classes wrap the
 * platform types so that their bool results come back as 1 or 0.
 */
using System;
using Crestron;
using Crestron.Logos.SplusLibrary;
using Crestron.Logos.SplusObjects;
using Crestron.SimplSharp;
using Amib.Threading;
using UserModule_VELVIRIA;

namespace UserModule_VELVIRIA
{
    public partial class UserModuleClass_VELVIRIA : SplusObject
    {
        /// <summary>
        /// State shared by the event handlers and the wait callbacks. Each flag among it holds 0 or 1.
        /// </summary>
        ushort RECONNECT = 0;
        /// <summary>
        /// Gate for RX__DOLLAR___OnChange_3: 1 when no drain of RX is running. The handler clears
        /// it on entry and sets it again once the buffer is empty.
        /// </summary>
        ushort RXOK = 0;
        /// <summary>
        /// 1 while PROCESSCOMMAND is draining COMMANDSTRING. In that time SEND only appends to the
        /// queue.
        /// </summary>
        ushort PROCESSINGCOMMANDS = 0;
        /// <summary>
        /// 1 when the next queued frame may be written. PROCESSCOMMAND clears it for each frame it
        /// sends, and PROCESSRESPONSE and WAITER_CallbackFn set it again.
        /// </summary>
        ushort SENDOK = 0;
        /// <summary>
        /// 1 while the WAITER timeout for a partial reply is armed, so the RX loop arms it only
        /// once per partial reply.
        /// </summary>
        ushort WAITING = 0;
        /// <summary>
        /// Set by STARTUP and cleared by the 101_ reply for preset 1. While it is set, only that
        /// reply fills the preset temperature, depth and volume outputs.
        /// </summary>
        ushort GETTINGSTARTUPINFO = 0;
        /// <summary>
        /// Set when an "OK_998\r" reply is passed on. The next 001_ or 801_ reply clears it without
        /// being decoded.
        /// </summary>
        ushort KEEPALIVE = 0;
        /// <summary>
        /// Last decoded temperature and water level. Each is also copied to its analog output.
        /// </summary>
        ushort CURRENT_TEMP_ANALOG = 0;
        ushort CURRENT_WATER_LEVEL_ANALOG = 0;
        /// <summary>
        /// Status digit from the last decoded 001_ or 801_ reply, or 2 after a 301 reply.
        /// PROCESSRESPONSE compares it with BATHOMATIC_STATUS__DOLLAR__ to decide whether to
        /// rewrite the text status, and SEND and PROCESSRESPONSE test it for 6.
        /// </summary>
        ushort BATHOMATIC_STATUS = 0;
        /// <summary>
        /// Set by SEND for command 305 when the status is not 6, and cleared by PROCESSRESPONSE
        /// once status 6 is seen.
        /// </summary>
        ushort EMPTYINGFORPRESET = 0;
        /// <summary>
        /// COMMANDSTRING is the outgoing queue, capped at 255 characters; a frame cut off by the cap
        /// is dropped when the drain ends. SENDCOMMAND keeps the last frame sent.
        /// </summary>
        CrestronString COMMANDSTRING;
        CrestronString SENDCOMMAND;
        
        /// <summary>
        /// Delegates passed to CreateWait for the WAITERRESEND and WAITER timers. They are bound in
        /// LogosSplusInitialize.
        /// </summary>
        private WaitFunction WAITERRESEND_Callback;
        private WaitFunction WAITER_Callback;
        
        /// <summary>
        /// The module's non-volatile structure. It declares no members and is assigned to NVRAM at
        /// the end of LogosSplusInitialize.
        /// </summary>
        SplusNVRAM _SplusNVRAM = null;
        
        public override object FunctionMain (  object __obj__ ) 
            { 
            try
            {
            SplusExecutionContext __context__ = SplusFunctionMainStartCode();
            
    
            
            __context__.SourceCodeLine = 532;
            // Setting RXOK here lets the RX change handler start draining. SENDOK 1 lets a drain
            // loop write its first frame without waiting.
            RXOK = (ushort) ( 1 ) ; 
            __context__.SourceCodeLine = 533;
            SENDOK = (ushort) ( 1 ) ; 
            __context__.SourceCodeLine = 534;
            // WAITING 0 lets the first partial reply in RX arm the WAITER timeout.
            WAITING = (ushort) ( 0 ) ; 
            
            
            }
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler( ); }
            return __obj__;
            }
            
        public override void LogosSplusInitialize()
        {
            SocketInfo __socketinfo__ = new SocketInfo( 1, this );
            InitialParametersClass.ResolveHostName = __socketinfo__.ResolveHostName;
            _SplusNVRAM = new SplusNVRAM( this );
            
            // Both strings hold at most 255 characters, and text appended beyond that is cut off.
            COMMANDSTRING  = new CrestronString( Crestron.Logos.SplusObjects.CrestronStringEncoding.eEncodingASCII, 255, this );
            SENDCOMMAND  = new CrestronString( Crestron.Logos.SplusObjects.CrestronStringEncoding.eEncodingASCII, 255, this );
            CONNECTED__DOLLAR__ = new Crestron.Logos.SplusObjects.DigitalInput( CONNECTED__DOLLAR____DigitalInput__, this );
            m_DigitalInputList.Add( CONNECTED__DOLLAR____DigitalInput__, CONNECTED__DOLLAR__ );
            
            STARTUPPROCEDURE__DOLLAR__ = new Crestron.Logos.SplusObjects.DigitalInput( STARTUPPROCEDURE__DOLLAR____DigitalInput__, this );
            m_DigitalInputList.Add( STARTUPPROCEDURE__DOLLAR____DigitalInput__, STARTUPPROCEDURE__DOLLAR__ );
            
            SEND_QUERY__DOLLAR__ = new Crestron.Logos.SplusObjects.DigitalInput( SEND_QUERY__DOLLAR____DigitalInput__, this );
            m_DigitalInputList.Add( SEND_QUERY__DOLLAR____DigitalInput__, SEND_QUERY__DOLLAR__ );
            
            SEND_COMMAND__DOLLAR__ = new Crestron.Logos.SplusObjects.DigitalInput( SEND_COMMAND__DOLLAR____DigitalInput__, this );
            m_DigitalInputList.Add( SEND_COMMAND__DOLLAR____DigitalInput__, SEND_COMMAND__DOLLAR__ );
            
            NEW_BATH_DEPTH__DOLLAR__ = new Crestron.Logos.SplusObjects.AnalogInput( NEW_BATH_DEPTH__DOLLAR____AnalogSerialInput__, this );
            m_AnalogInputList.Add( NEW_BATH_DEPTH__DOLLAR____AnalogSerialInput__, NEW_BATH_DEPTH__DOLLAR__ );
            
            NEW_BATH_TEMP__DOLLAR__ = new Crestron.Logos.SplusObjects.AnalogInput( NEW_BATH_TEMP__DOLLAR____AnalogSerialInput__, this );
            m_AnalogInputList.Add( NEW_BATH_TEMP__DOLLAR____AnalogSerialInput__, NEW_BATH_TEMP__DOLLAR__ );
            
            // InOutArray slots are used from 1 to 8, so each loop stores element i at i+1 and
            // registers it under the base index plus i. For example, NEW_BATH_DISP__DOLLAR__[1]
            // uses input index 5 and [8] uses index 12.
            NEW_BATH_DISP__DOLLAR__ = new InOutArray<AnalogInput>( 8, this );
            for( uint i = 0; i < 8; i++ )
            {
                NEW_BATH_DISP__DOLLAR__[i+1] = new Crestron.Logos.SplusObjects.AnalogInput( NEW_BATH_DISP__DOLLAR____AnalogSerialInput__ + i, NEW_BATH_DISP__DOLLAR____AnalogSerialInput__, this );
                m_AnalogInputList.Add( NEW_BATH_DISP__DOLLAR____AnalogSerialInput__ + i, NEW_BATH_DISP__DOLLAR__[i+1] );
            }
            
            PRESENCE_DETECTED__DOLLAR__ = new Crestron.Logos.SplusObjects.DigitalOutput( PRESENCE_DETECTED__DOLLAR____DigitalOutput__, this );
            m_DigitalOutputList.Add( PRESENCE_DETECTED__DOLLAR____DigitalOutput__, PRESENCE_DETECTED__DOLLAR__ );
            
            PLUG_CLOSED__DOLLAR__ = new Crestron.Logos.SplusObjects.DigitalOutput( PLUG_CLOSED__DOLLAR____DigitalOutput__, this );
            m_DigitalOutputList.Add( PLUG_CLOSED__DOLLAR____DigitalOutput__, PLUG_CLOSED__DOLLAR__ );
            
            PRESETSAVED__DOLLAR__ = new Crestron.Logos.SplusObjects.DigitalOutput( PRESETSAVED__DOLLAR____DigitalOutput__, this );
            m_DigitalOutputList.Add( PRESETSAVED__DOLLAR____DigitalOutput__, PRESETSAVED__DOLLAR__ );
            
            RECONNECT__DOLLAR__ = new Crestron.Logos.SplusObjects.DigitalOutput( RECONNECT__DOLLAR____DigitalOutput__, this );
            m_DigitalOutputList.Add( RECONNECT__DOLLAR____DigitalOutput__, RECONNECT__DOLLAR__ );
            
            CURRENT_TEMP_ANALOG__DOLLAR__ = new Crestron.Logos.SplusObjects.AnalogOutput( CURRENT_TEMP_ANALOG__DOLLAR____AnalogSerialOutput__, this );
            m_AnalogOutputList.Add( CURRENT_TEMP_ANALOG__DOLLAR____AnalogSerialOutput__, CURRENT_TEMP_ANALOG__DOLLAR__ );
            
            CURRENT_WATER_LEVEL_ANALOG__DOLLAR__ = new Crestron.Logos.SplusObjects.AnalogOutput( CURRENT_WATER_LEVEL_ANALOG__DOLLAR____AnalogSerialOutput__, this );
            m_AnalogOutputList.Add( CURRENT_WATER_LEVEL_ANALOG__DOLLAR____AnalogSerialOutput__, CURRENT_WATER_LEVEL_ANALOG__DOLLAR__ );
            
            DESIRED_TEMP__DOLLAR__ = new Crestron.Logos.SplusObjects.AnalogOutput( DESIRED_TEMP__DOLLAR____AnalogSerialOutput__, this );
            m_AnalogOutputList.Add( DESIRED_TEMP__DOLLAR____AnalogSerialOutput__, DESIRED_TEMP__DOLLAR__ );
            
            DESIRED_DEPTH__DOLLAR__ = new Crestron.Logos.SplusObjects.AnalogOutput( DESIRED_DEPTH__DOLLAR____AnalogSerialOutput__, this );
            m_AnalogOutputList.Add( DESIRED_DEPTH__DOLLAR____AnalogSerialOutput__, DESIRED_DEPTH__DOLLAR__ );
            
            BATH_DEPTH_ANIMATION_VALUE__DOLLAR__ = new Crestron.Logos.SplusObjects.AnalogOutput( BATH_DEPTH_ANIMATION_VALUE__DOLLAR____AnalogSerialOutput__, this );
            m_AnalogOutputList.Add( BATH_DEPTH_ANIMATION_VALUE__DOLLAR____AnalogSerialOutput__, BATH_DEPTH_ANIMATION_VALUE__DOLLAR__ );
            
            BATHOMATIC_STATUS__DOLLAR__ = new Crestron.Logos.SplusObjects.AnalogOutput( BATHOMATIC_STATUS__DOLLAR____AnalogSerialOutput__, this );
            m_AnalogOutputList.Add( BATHOMATIC_STATUS__DOLLAR____AnalogSerialOutput__, BATHOMATIC_STATUS__DOLLAR__ );
            
            SHOWER_STATUS__DOLLAR__ = new Crestron.Logos.SplusObjects.AnalogOutput( SHOWER_STATUS__DOLLAR____AnalogSerialOutput__, this );
            m_AnalogOutputList.Add( SHOWER_STATUS__DOLLAR____AnalogSerialOutput__, SHOWER_STATUS__DOLLAR__ );
            
            SHOWER_FLOW__DOLLAR__ = new Crestron.Logos.SplusObjects.AnalogOutput( SHOWER_FLOW__DOLLAR____AnalogSerialOutput__, this );
            m_AnalogOutputList.Add( SHOWER_FLOW__DOLLAR____AnalogSerialOutput__, SHOWER_FLOW__DOLLAR__ );
            
            SHOWER_TEMP__DOLLAR__ = new Crestron.Logos.SplusObjects.AnalogOutput( SHOWER_TEMP__DOLLAR____AnalogSerialOutput__, this );
            m_AnalogOutputList.Add( SHOWER_TEMP__DOLLAR____AnalogSerialOutput__, SHOWER_TEMP__DOLLAR__ );
            
            ACTIVE_PRESET_NR__DOLLAR__ = new Crestron.Logos.SplusObjects.AnalogOutput( ACTIVE_PRESET_NR__DOLLAR____AnalogSerialOutput__, this );
            m_AnalogOutputList.Add( ACTIVE_PRESET_NR__DOLLAR____AnalogSerialOutput__, ACTIVE_PRESET_NR__DOLLAR__ );
            
            PRESET_DESIRED_TEMP__DOLLAR__ = new Crestron.Logos.SplusObjects.AnalogOutput( PRESET_DESIRED_TEMP__DOLLAR____AnalogSerialOutput__, this );
            m_AnalogOutputList.Add( PRESET_DESIRED_TEMP__DOLLAR____AnalogSerialOutput__, PRESET_DESIRED_TEMP__DOLLAR__ );
            
            PRESET_DESIRED_DEPTH__DOLLAR__ = new Crestron.Logos.SplusObjects.AnalogOutput( PRESET_DESIRED_DEPTH__DOLLAR____AnalogSerialOutput__, this );
            m_AnalogOutputList.Add( PRESET_DESIRED_DEPTH__DOLLAR____AnalogSerialOutput__, PRESET_DESIRED_DEPTH__DOLLAR__ );
            
            // The three 8-slot output arrays below follow the same layout. For example,
            // VOLUME_DISPENSER__DOLLAR__ slots 1 to 8 register as output indices 16 to 23.
            VOLUME_DISPENSER__DOLLAR__ = new InOutArray<AnalogOutput>( 8, this );
            for( uint i = 0; i < 8; i++ )
            {
                VOLUME_DISPENSER__DOLLAR__[i+1] = new Crestron.Logos.SplusObjects.AnalogOutput( VOLUME_DISPENSER__DOLLAR____AnalogSerialOutput__ + i, this );
                m_AnalogOutputList.Add( VOLUME_DISPENSER__DOLLAR____AnalogSerialOutput__ + i, VOLUME_DISPENSER__DOLLAR__[i+1] );
            }
            
            PRESET_VOLUME_DISPENSER__DOLLAR__ = new InOutArray<AnalogOutput>( 8, this );
            for( uint i = 0; i < 8; i++ )
            {
                PRESET_VOLUME_DISPENSER__DOLLAR__[i+1] = new Crestron.Logos.SplusObjects.AnalogOutput( PRESET_VOLUME_DISPENSER__DOLLAR____AnalogSerialOutput__ + i, this );
                m_AnalogOutputList.Add( PRESET_VOLUME_DISPENSER__DOLLAR____AnalogSerialOutput__ + i, PRESET_VOLUME_DISPENSER__DOLLAR__[i+1] );
            }
            
            // The command input keeps at most 9 characters and the parameter at most 10, which
            // limits what SEND can place in a frame.
            FRAME_COMMAND__DOLLAR__ = new Crestron.Logos.SplusObjects.StringInput( FRAME_COMMAND__DOLLAR____AnalogSerialInput__, 9, this );
            m_StringInputList.Add( FRAME_COMMAND__DOLLAR____AnalogSerialInput__, FRAME_COMMAND__DOLLAR__ );
            
            FRAME_PARAMETER__DOLLAR__ = new Crestron.Logos.SplusObjects.StringInput( FRAME_PARAMETER__DOLLAR____AnalogSerialInput__, 10, this );
            m_StringInputList.Add( FRAME_PARAMETER__DOLLAR____AnalogSerialInput__, FRAME_PARAMETER__DOLLAR__ );
            
            // RX is a 512-character buffer input. It is registered in the string input list
            // through a cast, and its serial change event is what RX__DOLLAR___OnChange_3
            // subscribes to below.
            RX__DOLLAR__ = new Crestron.Logos.SplusObjects.BufferInput( RX__DOLLAR____AnalogSerialInput__, 512, this );
            m_StringInputList.Add( RX__DOLLAR____AnalogSerialInput__, (Crestron.Logos.SplusObjects.StringInput)RX__DOLLAR__ );
            
            TX__DOLLAR__ = new Crestron.Logos.SplusObjects.StringOutput( TX__DOLLAR____AnalogSerialOutput__, this );
            m_StringOutputList.Add( TX__DOLLAR____AnalogSerialOutput__, TX__DOLLAR__ );
            
            BATHOMATIC_TEXT_STATUS__DOLLAR__ = new Crestron.Logos.SplusObjects.StringOutput( BATHOMATIC_TEXT_STATUS__DOLLAR____AnalogSerialOutput__, this );
            m_StringOutputList.Add( BATHOMATIC_TEXT_STATUS__DOLLAR____AnalogSerialOutput__, BATHOMATIC_TEXT_STATUS__DOLLAR__ );
            
            CURRENT_TEMP_STR__DOLLAR__ = new Crestron.Logos.SplusObjects.StringOutput( CURRENT_TEMP_STR__DOLLAR____AnalogSerialOutput__, this );
            m_StringOutputList.Add( CURRENT_TEMP_STR__DOLLAR____AnalogSerialOutput__, CURRENT_TEMP_STR__DOLLAR__ );
            
            CURRENT_WATER_LEVEL_STR__DOLLAR__ = new Crestron.Logos.SplusObjects.StringOutput( CURRENT_WATER_LEVEL_STR__DOLLAR____AnalogSerialOutput__, this );
            m_StringOutputList.Add( CURRENT_WATER_LEVEL_STR__DOLLAR____AnalogSerialOutput__, CURRENT_WATER_LEVEL_STR__DOLLAR__ );
            
            NAME_DISPENSER__DOLLAR__ = new InOutArray<StringOutput>( 8, this );
            for( uint i = 0; i < 8; i++ )
            {
                NAME_DISPENSER__DOLLAR__[i+1] = new Crestron.Logos.SplusObjects.StringOutput( NAME_DISPENSER__DOLLAR____AnalogSerialOutput__ + i, this );
                m_StringOutputList.Add( NAME_DISPENSER__DOLLAR____AnalogSerialOutput__ + i, NAME_DISPENSER__DOLLAR__[i+1] );
            }
            
            // Nine preset name slots, 1 to 9, against eight for the dispenser arrays.
            // PROCESSRESPONSE indexes it with the preset digit of a 101_ reply.
            PRESET_NAME__DOLLAR__ = new InOutArray<StringOutput>( 9, this );
            for( uint i = 0; i < 9; i++ )
            {
                PRESET_NAME__DOLLAR__[i+1] = new Crestron.Logos.SplusObjects.StringOutput( PRESET_NAME__DOLLAR____AnalogSerialOutput__ + i, this );
                m_StringOutputList.Add( PRESET_NAME__DOLLAR____AnalogSerialOutput__ + i, PRESET_NAME__DOLLAR__[i+1] );
            }
            
            
            WAITERRESEND_Callback = new WaitFunction( WAITERRESEND_CallbackFn );
            WAITER_Callback = new WaitFunction( WAITER_CallbackFn );
            
            
            // Only these four inputs raise events. CONNECTED__DOLLAR__, the analog inputs and the
            // frame string inputs are read only when one of these handlers runs.
            STARTUPPROCEDURE__DOLLAR__.OnDigitalPush.Add( new InputChangeHandlerWrapper( STARTUPPROCEDURE__DOLLAR___OnPush_0, false ) );
            SEND_QUERY__DOLLAR__.OnDigitalPush.Add( new InputChangeHandlerWrapper( SEND_QUERY__DOLLAR___OnPush_1, false ) );
            SEND_COMMAND__DOLLAR__.OnDigitalPush.Add( new InputChangeHandlerWrapper( SEND_COMMAND__DOLLAR___OnPush_2, false ) );
            RX__DOLLAR__.OnSerialChange.Add( new InputChangeHandlerWrapper( RX__DOLLAR___OnChange_3, false ) );
            
            _SplusNVRAM.PopulateCustomAttributeList( true );
            
            NVRAM = _SplusNVRAM;
            
        }
        
        public override void LogosSimplSharpInitialize()
        {
            
            
        }
        
        /// <summary>
        /// Passes the instance name, reference id and string encoding on to SplusObject and does no
        /// other work.
        /// </summary>
        public UserModuleClass_VELVIRIA ( string InstanceName, string ReferenceID, Crestron.Logos.SplusObjects.CrestronStringEncoding nEncodingType ) : base( InstanceName, ReferenceID, nEncodingType ) {}
        
        
        /// <summary>
        /// Returns 1 for null and 0 otherwise, as an integer flag in place of a bool.
        /// </summary>
        public int IsNull( object obj ){ return (obj == null) ? 1 : 0; }
        
        private static CCriticalSection g_criticalSection = new CCriticalSection();
        
        [SplusStructAttribute(-1, true, false)]
        public class SplusNVRAM : SplusStructureBase
        {
        
            public SplusNVRAM( SplusObject __caller__ ) : base( __caller__ ) {}
            
        }
        
        /// <summary>
        /// Wraps CEvent so that Reset, Set and Wait report success as 1 or 0 instead of bool.
        /// </summary>
        public class __CEvent__ : CEvent
        {
            public __CEvent__() {}
            public void Close() { base.Close(); }
            public int Reset() { return base.Reset() ? 1 : 0; }
            public int Set() { return base.Set() ? 1 : 0; }
            public int Wait( int timeOutInMs ) { return base.Wait( timeOutInMs ) ? 1 : 0; }
        }
        
        /// <summary>
        /// Wraps CMutex so that WaitForMutex reports success as 1 or 0 instead of bool.
        /// </summary>
        public class __CMutex__ : CMutex
        {
            public __CMutex__() {}
            public void Close() { base.Close(); }
            public void ReleaseMutex() { base.ReleaseMutex(); }
            public int WaitForMutex() { return base.WaitForMutex() ? 1 : 0; }
        }
        
    }
    
}
