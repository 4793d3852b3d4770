/*
 * Runs a line-based request and reply exchange with a bath controller over a serial pair,
 * TX__DOLLAR__ out and RX__DOLLAR__ in. Outgoing frames wait in COMMANDSTRING and go out one at a
 * time, and incoming replies are cut from RX at each carriage return and decoded onto the module's
 * outputs. SEND builds frames from the input signals and either starts PROCESSCOMMAND or appends
 * to the queue that a running PROCESSCOMMAND is already draining. PROCESSCOMMAND writes a frame,
 * clears SENDOK and waits until SENDOK is set again, either by PROCESSRESPONSE (reached from
 * RX__DOLLAR___OnChange_3) or by the WAITER timeout. Each sent frame also arms WAITERRESEND, which
 * any reply cancels; if it fires, it pulses RECONNECT__DOLLAR__ and sets RECONNECT, so a later
 * exact BATHOMATIC2 text in RX writes the last frame again. The class-level flags tying this
 * together are read and written from the push handlers, the RX change handler and the two wait
 * callbacks.
 */
using System;
using System.Collections.Generic;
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
        /// <summary>
        /// Adds STR to the outgoing queue and drains it one frame at a time. Each pass that finds
        /// SENDOK set cuts the text up to and including the first CR off COMMANDSTRING, keeps it in
        /// SENDCOMMAND and writes it to TX__DOLLAR__. PROCESSINGCOMMANDS stays 1 for the whole
        /// drain, so SEND appends its frames to this same queue and the loop below picks them up.
        /// The call returns only when no CR is left in COMMANDSTRING, so its caller is busy for as
        /// long as replies take to arrive.
        /// </summary>
        private void PROCESSCOMMAND (  SplusExecutionContext __context__, CrestronString STR )
            { 
            
            __context__.SourceCodeLine = 86;
            PROCESSINGCOMMANDS = (ushort) ( 1 ) ; 
            __context__.SourceCodeLine = 87;
            // SENDOK is forced to 1 on entry, so the first frame goes out at once even if a reply
            // to an earlier frame never arrived.
            SENDOK = (ushort) ( 1 ) ; 
            __context__.SourceCodeLine = 88;
            // Example: with an empty queue and STR "BOM2_001?\rBOM2_003?\r" the loop makes two
            // sends, "BOM2_001?\r" at once and "BOM2_003?\r" only after a reply or the WAITER
            // timeout sets SENDOK again.
            COMMANDSTRING  .UpdateValue ( COMMANDSTRING + STR  ) ; 
            __context__.SourceCodeLine = 89;
            // Runs while a whole frame is queued; the rest of a frame cut off by the queue's cap has no CR.
            while ( Functions.TestForTrue  ( ( Functions.Find( "\r" , COMMANDSTRING ))  ) ) 
                { 
                __context__.SourceCodeLine = 91;
                // While SENDOK is 0 this pass does nothing and the while condition is tested
                // again, so the loop keeps polling until another handler releases the flag;
                // nothing here limits how long that takes.
                if ( Functions.TestForTrue  ( ( SENDOK)  ) ) 
                    { 
                    __context__.SourceCodeLine = 93;
                    // RECONNECT is cleared for every new frame, so the RX handler only writes
                    // SENDCOMMAND again when WAITERRESEND has fired since this particular frame
                    // went out.
                    RECONNECT = (ushort) ( 0 ) ; 
                    __context__.SourceCodeLine = 94;
                    // Arms the reply timeout for this frame: 200 is in the platform's hundredths
                    // of a second, about two seconds. PROCESSRESPONSE cancels it on any reply;
                    // otherwise WAITERRESEND_CallbackFn runs.
                    CreateWait ( "WAITERRESEND" , 200 , WAITERRESEND_Callback ) ;
                    __context__.SourceCodeLine = 106;
                    // SENDOK is cleared before the write, so the next pass waits for a reply to
                    // this frame instead of sending straight away.
                    SENDOK = (ushort) ( 0 ) ; 
                    __context__.SourceCodeLine = 107;
                    // Remove returns the text up to and including the first CR and takes it out of
                    // COMMANDSTRING. SENDCOMMAND therefore keeps the CR, and the RX handler writes
                    // it out again unchanged on reconnect. PROCESSRESPONSE also compares it with
                    // "BOM2_302!\r".
                    SENDCOMMAND  .UpdateValue ( Functions.Remove ( "\r" , COMMANDSTRING )  ) ; 
                    __context__.SourceCodeLine = 108;
                    // The "{0}" format writes the frame to TX__DOLLAR__ exactly as queued, CR
                    // included.
                    MakeString ( TX__DOLLAR__ , "{0}", SENDCOMMAND  ) ; 
                    } 
                
                __context__.SourceCodeLine = 89;
                } 
            
            __context__.SourceCodeLine = 111;
            // Clearing PROCESSINGCOMMANDS after the queue is emptied lets the next SEND start its
            // own drain by calling PROCESSCOMMAND.
            COMMANDSTRING  .UpdateValue ( ""  ) ; 
            PROCESSINGCOMMANDS = (ushort) ( 0 ) ; 
            
            
            }
            
        /// <summary>
        /// Runs when no reply has cancelled WAITERRESEND within about two seconds of a frame being
        /// sent. It sets RECONNECT and pulses RECONNECT__DOLLAR__. It then waits about two more
        /// seconds and pulses a second time only if CONNECTED__DOLLAR__ is still low. It does not
        /// touch SENDOK or the queue. A frame is written again only later, in the RX handler, when
        /// the exact text BATHOMATIC2 arrives while RECONNECT is still 1.
        /// </summary>
        public void WAITERRESEND_CallbackFn( object stateInfo )
        {
        
            try
            {
                Wait __LocalWait__ = (Wait)stateInfo;
                SplusExecutionContext __context__ = SplusThreadStartCode(__LocalWait__);
                __LocalWait__.RemoveFromList();
                
                
                __context__.SourceCodeLine = 96;
                // RECONNECT stays 1 until PROCESSCOMMAND sends the next frame. Until then, each
                // BATHOMATIC2 text seen in RX writes SENDCOMMAND again.
                RECONNECT = (ushort) ( 1 ) ; 
                __context__.SourceCodeLine = 97;
                Trace( "Try reconnect") ; 
                __context__.SourceCodeLine = 98;
                // Pulse length 50 is in hundredths of a second, about half a second.
                Functions.Pulse ( 50, RECONNECT__DOLLAR__ ) ; 
                __context__.SourceCodeLine = 99;
                // Delay holds this callback for 200 hundredths, about two seconds, so the
                // connection has time to come back before CONNECTED__DOLLAR__ is tested.
                Functions.Delay (  (int) ( 200 ) ) ; 
                __context__.SourceCodeLine = 100;
                if ( Functions.TestForTrue  ( ( Functions.Not( CONNECTED__DOLLAR__  .Value ))  ) ) 
                    { 
                    __context__.SourceCodeLine = 102;
                    Functions.Pulse ( 50, RECONNECT__DOLLAR__ ) ; 
                    } 
                
                
            }
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler(); }
            
            
        }
        
    /// <summary>
    /// Decodes one reply frame, which still ends in CR. Remove with "_" splits the reply: OKSIG
    /// gets the text up to the first underscore, ANSWERSIGNAL the text up to the next one, and
    /// VALUE the rest. When an underscore is missing, Remove returns an empty string and leaves
    /// ANSWER as it was. Example: "OK_002_005...\r" gives OKSIG "OK_", ANSWERSIGNAL "002_" and
    /// VALUE "005...\r". "OK_305\r" gives OKSIG "OK_", an empty ANSWERSIGNAL and VALUE "305\r".
    /// Replies whose first part is not "OK_" are not decoded and only release SENDOK.
    /// </summary>
    private void PROCESSRESPONSE (  SplusExecutionContext __context__, CrestronString ANSWER )
        { 
        CrestronString OKSIG;
        OKSIG  = new CrestronString( Crestron.Logos.SplusObjects.CrestronStringEncoding.eEncodingASCII, 10, this );
        
        CrestronString ANSWERSIGNAL;
        // ANSWERSIGNAL holds at most four characters, which fits a three-digit code and its
        // underscore such as "001_".
        ANSWERSIGNAL  = new CrestronString( Crestron.Logos.SplusObjects.CrestronStringEncoding.eEncodingASCII, 4, this );
        
        CrestronString VALUE;
        VALUE  = new CrestronString( Crestron.Logos.SplusObjects.CrestronStringEncoding.eEncodingASCII, 255, this );
        
        CrestronString TEMPVALUE;
        // TEMPVALUE receives each field as it is popped off the front of VALUE, so every field
        // read below overwrites it.
        TEMPVALUE  = new CrestronString( Crestron.Logos.SplusObjects.CrestronStringEncoding.eEncodingASCII, 255, this );
        
        // PRESETNR and CPOS are used only by the 101_ branch, for the preset slot and for the NUL
        // position inside the name field.
        ushort PRESETNR = 0;
        ushort CPOS = 0;
        
        ushort TEMPVAL = 0;
        
        
        __context__.SourceCodeLine = 121;
        // Any reply, whatever its content, stops the two-second resend timer armed in
        // PROCESSCOMMAND for the frame in flight.
        CancelWait ( "WAITERRESEND" ) ; 
        __context__.SourceCodeLine = 122;
        OKSIG  .UpdateValue ( Functions.Remove ( "_" , ANSWER )  ) ; 
        __context__.SourceCodeLine = 123;
        ANSWERSIGNAL  .UpdateValue ( Functions.Remove ( "_" , ANSWER )  ) ; 
        __context__.SourceCodeLine = 124;
        VALUE  .UpdateValue ( ANSWER  ) ; 
        __context__.SourceCodeLine = 126;
        // The chain below first tests the whole VALUE for short replies without a second
        // underscore (998, 305, 301). It then tests ANSWERSIGNAL for data replies (001_ or 801_,
        // 002_, 003_, 101_, 004_). Last comes the bare 101 acknowledgement. A reply matching none
        // of these changes no output but still reaches the SENDOK release below.
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( OKSIG == "OK_" ))  ) ) 
            { 
            __context__.SourceCodeLine = 128;
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( VALUE == "998\r" ))  ) ) 
                { 
                __context__.SourceCodeLine = 130;
                // A 998 reply is answered at once with a 001 status query written straight to
                // TX__DOLLAR__. This bypasses COMMANDSTRING and neither arms WAITERRESEND nor
                // changes SENDCOMMAND.
                MakeString ( TX__DOLLAR__ , "BOM2_001?\r") ; 
                } 
            
            else 
                {
                __context__.SourceCodeLine = 132;
                if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( VALUE == "305\r" ))  ) ) 
                    { 
                    __context__.SourceCodeLine = 134;
                    // A 305 acknowledgement is followed directly by a 300 frame on TX__DOLLAR__,
                    // outside the queue and without arming WAITERRESEND.
                    MakeString ( TX__DOLLAR__ , "BOM2_300!\r") ; 
                    } 
                
                else 
                    {
                    __context__.SourceCodeLine = 136;
                    if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( VALUE == "301\r" ))  ) ) 
                        { 
                        __context__.SourceCodeLine = 138;
                        // A 301 reply sets status 2 on both the field and the output at once. A
                        // later 001_ reply carrying status 2 then sees no change and leaves the
                        // "Paused" text as it is.
                        BATHOMATIC_STATUS__DOLLAR__  .Value = (ushort) ( 2 ) ; 
                        __context__.SourceCodeLine = 139;
                        BATHOMATIC_STATUS = (ushort) ( 2 ) ; 
                        __context__.SourceCodeLine = 140;
                        BATHOMATIC_TEXT_STATUS__DOLLAR__  .UpdateValue ( "Paused"  ) ; 
                        } 
                    
                    else 
                        {
                        __context__.SourceCodeLine = 142;
                        // 001_ and 801_ data replies share one field layout and are decoded by the
                        // same steps.
                        if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( ( Functions.TestForTrue  ( ( Functions.BoolToInt ( ANSWERSIGNAL == "001_" ))  ) ) || ( Functions.TestForTrue  ( ( Functions.BoolToInt ( ANSWERSIGNAL == "801_" ))  ) ) ))  ) ) 
                            { 
                            __context__.SourceCodeLine = 144;
                            // KEEPALIVE is set by the RX handler when it passes on an "OK_998\r"
                            // reply. The next 001_ or 801_ reply after that is consumed here
                            // without updating any output. Clearing the flag lets the RX handler
                            // pass the next "OK_998\r" again.
                            if ( Functions.TestForTrue  ( ( KEEPALIVE)  ) ) 
                                { 
                                __context__.SourceCodeLine = 146;
                                KEEPALIVE = (ushort) ( 0 ) ; 
                                } 
                            
                            else 
                                { 
                                __context__.SourceCodeLine = 150;
                                // VALUE is a run of fixed-width digit fields in this order:
                                // temperature 2, water level 3, status 1, shower status 1, shower
                                // temperature 2, flow 1, preset 1, plug 1, presence 1, desired
                                // temperature 2, desired depth 3. Left followed by Remove pops the
                                // first N characters, because the first match of VALUE's own
                                // prefix is at its start. Example: "380454038032140080\r" gives
                                // 38, 45, 4, 0, 38, 0, 3, plug 2, presence 1, 40 and 80, leaving
                                // only the CR.
                                TEMPVALUE  .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 2 ) ) ,  VALUE )  ) ; 
                                __context__.SourceCodeLine = 151;
                                CURRENT_TEMP_ANALOG = (ushort) ( Functions.Atoi( TEMPVALUE ) ) ; 
                                __context__.SourceCodeLine = 152;
                                CURRENT_TEMP_ANALOG__DOLLAR__  .Value = (ushort) ( CURRENT_TEMP_ANALOG ) ; 
                                __context__.SourceCodeLine = 153;
                                // The analog output gets the number from Atoi while the string
                                // output keeps the digits as received, e.g. 38 and "38".
                                CURRENT_TEMP_STR__DOLLAR__  .UpdateValue ( TEMPVALUE  ) ; 
                                __context__.SourceCodeLine = 155;
                                TEMPVALUE  .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 3 ) ) ,  VALUE )  ) ; 
                                __context__.SourceCodeLine = 156;
                                // The three level digits go through Atoi, so "045" gives 45.
                                // Leading zeros are lost for the analog values but kept in
                                // TEMPVALUE for the string output further down.
                                TEMPVAL = (ushort) ( Functions.Atoi( TEMPVALUE ) ) ; 
                                __context__.SourceCodeLine = 157;
                                CURRENT_WATER_LEVEL_ANALOG = (ushort) ( TEMPVAL ) ; 
                                __context__.SourceCodeLine = 159;
                                // The level is mapped to a 0 to 5 step: 0 stays 0, 1 to 25 gives
                                // 1, 26 to 50 gives 2, 51 to 75 gives 3, 76 to 99 gives 4, and 100
                                // or more gives 5. The level 45 from the example above gives 2. As
                                // TEMPVAL is unsigned, these ranges cover every value.
                                if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( TEMPVAL == 0 ))  ) ) 
                                    { 
                                    __context__.SourceCodeLine = 161;
                                    BATH_DEPTH_ANIMATION_VALUE__DOLLAR__  .Value = (ushort) ( 0 ) ; 
                                    } 
                                
                                else 
                                    {
                                    __context__.SourceCodeLine = 163;
                                    if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( ( Functions.TestForTrue  ( ( Functions.BoolToInt (TEMPVAL > 0) )) && Functions.TestForTrue  ( ( Functions.BoolToInt (TEMPVAL <= 25) )) ))  ) ) ) 
                                        { 
                                        __context__.SourceCodeLine = 165;
                                        BATH_DEPTH_ANIMATION_VALUE__DOLLAR__  .Value = (ushort) ( 1 ) ; 
                                        } 
                                    
                                    else 
                                        {
                                        __context__.SourceCodeLine = 167;
                                        if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( ( Functions.TestForTrue  ( ( Functions.BoolToInt (TEMPVAL > 25) )) && Functions.TestForTrue  ( ( Functions.BoolToInt (TEMPVAL <= 50) )) ))  ) ) ) 
                                            { 
                                            __context__.SourceCodeLine = 169;
                                            BATH_DEPTH_ANIMATION_VALUE__DOLLAR__  .Value = (ushort) ( 2 ) ; 
                                            } 
                                        
                                        else 
                                            {
                                            __context__.SourceCodeLine = 171;
                                            if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( ( Functions.TestForTrue  ( ( Functions.BoolToInt (TEMPVAL > 50) )) && Functions.TestForTrue  ( ( Functions.BoolToInt (TEMPVAL <= 75) )) ))  ) ) ) 
                                                { 
                                                __context__.SourceCodeLine = 173;
                                                BATH_DEPTH_ANIMATION_VALUE__DOLLAR__  .Value = (ushort) ( 3 ) ; 
                                                } 
                                            
                                            else 
                                                {
                                                __context__.SourceCodeLine = 175;
                                                if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( ( Functions.TestForTrue  ( ( Functions.BoolToInt (TEMPVAL > 75) )) && Functions.TestForTrue  ( ( Functions.BoolToInt (TEMPVAL <= 99) )) ))  ) ) ) 
                                                    { 
                                                    __context__.SourceCodeLine = 177;
                                                    BATH_DEPTH_ANIMATION_VALUE__DOLLAR__  .Value = (ushort) ( 4 ) ; 
                                                    } 
                                                
                                                else 
                                                    {
                                                    __context__.SourceCodeLine = 179;
                                                    if ( Functions.TestForTrue  ( ( Functions.BoolToInt (TEMPVAL >= 100) ))  ) 
                                                        { 
                                                        __context__.SourceCodeLine = 181;
                                                        BATH_DEPTH_ANIMATION_VALUE__DOLLAR__  .Value = (ushort) ( 5 ) ; 
                                                        } 
                                                    
                                                    }
                                                
                                                }
                                            
                                            }
                                        
                                        }
                                    
                                    }
                                
                                __context__.SourceCodeLine = 183;
                                // Example: level digits "045" set the analog output to 45 and the
                                // string output to "045".
                                CURRENT_WATER_LEVEL_ANALOG__DOLLAR__  .Value = (ushort) ( TEMPVAL ) ; 
                                __context__.SourceCodeLine = 185;
                                CURRENT_WATER_LEVEL_STR__DOLLAR__  .UpdateValue ( TEMPVALUE  ) ; 
                                __context__.SourceCodeLine = 187;
                                TEMPVALUE  .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 1 ) ) ,  VALUE )  ) ; 
                                __context__.SourceCodeLine = 188;
                                // The status is one digit, so Atoi gives a value from 0 to 9.
                                BATHOMATIC_STATUS = (ushort) ( Functions.Atoi( TEMPVALUE ) ) ; 
                                __context__.SourceCodeLine = 189;
                                // The text status and the status output are rewritten only when
                                // the new digit differs from what the output already shows.
                                // Repeated polls reporting the same state therefore change neither
                                // output.
                                if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( BATHOMATIC_STATUS != BATHOMATIC_STATUS__DOLLAR__  .Value ))  ) ) 
                                    { 
                                    __context__.SourceCodeLine = 192;
                                    // Each digit from 0 to 9 has its own text below. Since one
                                    // popped character yields 0 to 9, every decoded status sets
                                    // some text.
                                    short __SPLS_TMPVAR__SWTCH_1__ = ((short)BATHOMATIC_STATUS);
                                    
                                        { 
                                        if ( Functions.TestForTrue  ( Functions.BoolToInt ( __SPLS_TMPVAR__SWTCH_1__ == 0 ) ) ) 
                                            { 
                                            __context__.SourceCodeLine = 196;
                                            BATHOMATIC_TEXT_STATUS__DOLLAR__  .UpdateValue ( "unknown"  ) ; 
                                            } 
                                        
                                        else 
                                            { 
                                            if ( Functions.TestForTrue  ( Functions.BoolToInt ( __SPLS_TMPVAR__SWTCH_1__ == 1 ) ) ) 
                                                { 
                                                __context__.SourceCodeLine = 200;
                                                BATHOMATIC_TEXT_STATUS__DOLLAR__  .UpdateValue ( "Pausing"  ) ; 
                                                } 
                                            
                                            else 
                                                { 
                                                if ( Functions.TestForTrue  ( Functions.BoolToInt ( __SPLS_TMPVAR__SWTCH_1__ == 2 ) ) ) 
                                                    { 
                                                    __context__.SourceCodeLine = 204;
                                                    BATHOMATIC_TEXT_STATUS__DOLLAR__  .UpdateValue ( "Paused"  ) ; 
                                                    } 
                                                
                                                else 
                                                    { 
                                                    if ( Functions.TestForTrue  ( Functions.BoolToInt ( __SPLS_TMPVAR__SWTCH_1__ == 3 ) ) ) 
                                                        { 
                                                        __context__.SourceCodeLine = 208;
                                                        BATHOMATIC_TEXT_STATUS__DOLLAR__  .UpdateValue ( "Filling"  ) ; 
                                                        } 
                                                    
                                                    else 
                                                        { 
                                                        if ( Functions.TestForTrue  ( Functions.BoolToInt ( __SPLS_TMPVAR__SWTCH_1__ == 4 ) ) ) 
                                                            { 
                                                            __context__.SourceCodeLine = 212;
                                                            BATHOMATIC_TEXT_STATUS__DOLLAR__  .UpdateValue ( "Filled"  ) ; 
                                                            } 
                                                        
                                                        else 
                                                            { 
                                                            if ( Functions.TestForTrue  ( Functions.BoolToInt ( __SPLS_TMPVAR__SWTCH_1__ == 5 ) ) ) 
                                                                { 
                                                                __context__.SourceCodeLine = 216;
                                                                BATHOMATIC_TEXT_STATUS__DOLLAR__  .UpdateValue ( "Emptying"  ) ; 
                                                                } 
                                                            
                                                            else 
                                                                { 
                                                                if ( Functions.TestForTrue  ( Functions.BoolToInt ( __SPLS_TMPVAR__SWTCH_1__ == 6 ) ) ) 
                                                                    { 
                                                                    __context__.SourceCodeLine = 220;
                                                                    BATHOMATIC_TEXT_STATUS__DOLLAR__  .UpdateValue ( "Empty"  ) ; 
                                                                    } 
                                                                
                                                                else 
                                                                    { 
                                                                    if ( Functions.TestForTrue  ( Functions.BoolToInt ( __SPLS_TMPVAR__SWTCH_1__ == 7 ) ) ) 
                                                                        { 
                                                                        __context__.SourceCodeLine = 224;
                                                                        BATHOMATIC_TEXT_STATUS__DOLLAR__  .UpdateValue ( "Emergency stop"  ) ; 
                                                                        } 
                                                                    
                                                                    else 
                                                                        { 
                                                                        if ( Functions.TestForTrue  ( Functions.BoolToInt ( __SPLS_TMPVAR__SWTCH_1__ == 8 ) ) ) 
                                                                            { 
                                                                            __context__.SourceCodeLine = 228;
                                                                            BATHOMATIC_TEXT_STATUS__DOLLAR__  .UpdateValue ( "IDLES"  ) ; 
                                                                            } 
                                                                        
                                                                        else 
                                                                            { 
                                                                            if ( Functions.TestForTrue  ( Functions.BoolToInt ( __SPLS_TMPVAR__SWTCH_1__ == 9 ) ) ) 
                                                                                { 
                                                                                __context__.SourceCodeLine = 232;
                                                                                BATHOMATIC_TEXT_STATUS__DOLLAR__  .UpdateValue ( "Error"  ) ; 
                                                                                } 
                                                                            
                                                                            }
                                                                        
                                                                        }
                                                                    
                                                                    }
                                                                
                                                                }
                                                            
                                                            }
                                                        
                                                        }
                                                    
                                                    }
                                                
                                                }
                                            
                                            }
                                        
                                        }
                                    
                                    __context__.SourceCodeLine = 235;
                                    // The output is written after the text, so the comparison
                                    // above always runs against the value shown before this reply.
                                    BATHOMATIC_STATUS__DOLLAR__  .Value = (ushort) ( BATHOMATIC_STATUS ) ; 
                                    } 
                                
                                __context__.SourceCodeLine = 237;
                                // The same one-character pop repeats for each single-digit field,
                                // so the order of these statements is the field order inside
                                // VALUE. Moving one of them shifts every field after it.
                                TEMPVALUE  .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 1 ) ) ,  VALUE )  ) ; 
                                __context__.SourceCodeLine = 238;
                                SHOWER_STATUS__DOLLAR__  .Value = (ushort) ( Functions.Atoi( TEMPVALUE ) ) ; 
                                __context__.SourceCodeLine = 240;
                                TEMPVALUE  .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 2 ) ) ,  VALUE )  ) ; 
                                __context__.SourceCodeLine = 241;
                                SHOWER_TEMP__DOLLAR__  .Value = (ushort) ( Functions.Atoi( TEMPVALUE ) ) ; 
                                __context__.SourceCodeLine = 243;
                                TEMPVALUE  .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 1 ) ) ,  VALUE )  ) ; 
                                __context__.SourceCodeLine = 244;
                                SHOWER_FLOW__DOLLAR__  .Value = (ushort) ( Functions.Atoi( TEMPVALUE ) ) ; 
                                __context__.SourceCodeLine = 246;
                                TEMPVALUE  .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 1 ) ) ,  VALUE )  ) ; 
                                __context__.SourceCodeLine = 247;
                                ACTIVE_PRESET_NR__DOLLAR__  .Value = (ushort) ( Functions.Atoi( TEMPVALUE ) ) ; 
                                __context__.SourceCodeLine = 249;
                                TEMPVALUE  .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 1 ) ) ,  VALUE )  ) ; 
                                __context__.SourceCodeLine = 250;
                                // The plug digit is stored minus one, so "2" gives 1 and "1" gives
                                // 0. A "0" gives -1, which the cast turns into 65535 before it
                                // reaches the digital output.
                                PLUG_CLOSED__DOLLAR__  .Value = (ushort) ( ( Functions.Atoi( TEMPVALUE ) - 1 ) ) ; 
                                __context__.SourceCodeLine = 252;
                                TEMPVALUE  .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 1 ) ) ,  VALUE )  ) ; 
                                __context__.SourceCodeLine = 253;
                                PRESENCE_DETECTED__DOLLAR__  .Value = (ushort) ( Functions.Atoi( TEMPVALUE ) ) ; 
                                __context__.SourceCodeLine = 255;
                                TEMPVALUE  .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 2 ) ) ,  VALUE )  ) ; 
                                __context__.SourceCodeLine = 256;
                                // The desired temperature takes two digits and the desired depth
                                // the last three, e.g. "40" and "080" give 40 and 80.
                                DESIRED_TEMP__DOLLAR__  .Value = (ushort) ( Functions.Atoi( TEMPVALUE ) ) ; 
                                __context__.SourceCodeLine = 258;
                                TEMPVALUE  .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 3 ) ) ,  VALUE )  ) ; 
                                __context__.SourceCodeLine = 259;
                                DESIRED_DEPTH__DOLLAR__  .Value = (ushort) ( Functions.Atoi( TEMPVALUE ) ) ; 
                                } 
                            
                            } 
                        
                        else 
                            {
                            __context__.SourceCodeLine = 262;
                            if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( ANSWERSIGNAL == "002_" ))  ) ) 
                                { 
                                __context__.SourceCodeLine = 264;
                                // A 002_ reply carries eight 3-digit volumes, one for each of
                                // dispenser outputs 1 to 8 in order. For example, "005010..." sets
                                // dispenser 1 to 5 and dispenser 2 to 10.
                                TEMPVALUE  .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 3 ) ) ,  VALUE )  ) ; 
                                __context__.SourceCodeLine = 265;
                                VOLUME_DISPENSER__DOLLAR__[ 1 ] .Value = (ushort) ( Functions.Atoi( TEMPVALUE ) ) ; 
                                __context__.SourceCodeLine = 267;
                                TEMPVALUE  .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 3 ) ) ,  VALUE )  ) ; 
                                __context__.SourceCodeLine = 268;
                                VOLUME_DISPENSER__DOLLAR__[ 2 ] .Value = (ushort) ( Functions.Atoi( TEMPVALUE ) ) ; 
                                __context__.SourceCodeLine = 270;
                                TEMPVALUE  .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 3 ) ) ,  VALUE )  ) ; 
                                __context__.SourceCodeLine = 271;
                                VOLUME_DISPENSER__DOLLAR__[ 3 ] .Value = (ushort) ( Functions.Atoi( TEMPVALUE ) ) ; 
                                __context__.SourceCodeLine = 273;
                                TEMPVALUE  .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 3 ) ) ,  VALUE )  ) ; 
                                __context__.SourceCodeLine = 274;
                                VOLUME_DISPENSER__DOLLAR__[ 4 ] .Value = (ushort) ( Functions.Atoi( TEMPVALUE ) ) ; 
                                __context__.SourceCodeLine = 276;
                                TEMPVALUE  .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 3 ) ) ,  VALUE )  ) ; 
                                __context__.SourceCodeLine = 277;
                                VOLUME_DISPENSER__DOLLAR__[ 5 ] .Value = (ushort) ( Functions.Atoi( TEMPVALUE ) ) ; 
                                __context__.SourceCodeLine = 279;
                                TEMPVALUE  .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 3 ) ) ,  VALUE )  ) ; 
                                __context__.SourceCodeLine = 280;
                                VOLUME_DISPENSER__DOLLAR__[ 6 ] .Value = (ushort) ( Functions.Atoi( TEMPVALUE ) ) ; 
                                __context__.SourceCodeLine = 282;
                                TEMPVALUE  .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 3 ) ) ,  VALUE )  ) ; 
                                __context__.SourceCodeLine = 283;
                                VOLUME_DISPENSER__DOLLAR__[ 7 ] .Value = (ushort) ( Functions.Atoi( TEMPVALUE ) ) ; 
                                __context__.SourceCodeLine = 285;
                                TEMPVALUE  .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 3 ) ) ,  VALUE )  ) ; 
                                __context__.SourceCodeLine = 286;
                                VOLUME_DISPENSER__DOLLAR__[ 8 ] .Value = (ushort) ( Functions.Atoi( TEMPVALUE ) ) ; 
                                } 
                            
                            else 
                                {
                                __context__.SourceCodeLine = 288;
                                if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( ANSWERSIGNAL == "003_" ))  ) ) 
                                    { 
                                    __context__.SourceCodeLine = 290;
                                    // A 003_ reply carries eight names of exactly eight characters
                                    // each. They are copied as received, with nothing trimmed.
                                    NAME_DISPENSER__DOLLAR__[ 1 ] .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 8 ) ) ,  VALUE )  ) ; 
                                    __context__.SourceCodeLine = 291;
                                    NAME_DISPENSER__DOLLAR__[ 2 ] .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 8 ) ) ,  VALUE )  ) ; 
                                    __context__.SourceCodeLine = 292;
                                    NAME_DISPENSER__DOLLAR__[ 3 ] .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 8 ) ) ,  VALUE )  ) ; 
                                    __context__.SourceCodeLine = 293;
                                    NAME_DISPENSER__DOLLAR__[ 4 ] .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 8 ) ) ,  VALUE )  ) ; 
                                    __context__.SourceCodeLine = 294;
                                    NAME_DISPENSER__DOLLAR__[ 5 ] .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 8 ) ) ,  VALUE )  ) ; 
                                    __context__.SourceCodeLine = 295;
                                    NAME_DISPENSER__DOLLAR__[ 6 ] .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 8 ) ) ,  VALUE )  ) ; 
                                    __context__.SourceCodeLine = 296;
                                    NAME_DISPENSER__DOLLAR__[ 7 ] .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 8 ) ) ,  VALUE )  ) ; 
                                    __context__.SourceCodeLine = 297;
                                    NAME_DISPENSER__DOLLAR__[ 8 ] .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 8 ) ) ,  VALUE )  ) ; 
                                    } 
                                
                                else 
                                    {
                                    __context__.SourceCodeLine = 299;
                                    if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( ANSWERSIGNAL == "101_" ))  ) ) 
                                        { 
                                        __context__.SourceCodeLine = 301;
                                        // A 101_ data reply starts with a one-digit preset number
                                        // and a 28-character name field. Then come temperature 2,
                                        // depth 3 and eight 3-digit volumes, the same order SEND
                                        // uses in the frame it builds for command 800_34563.
                                        PRESETNR = (ushort) ( Functions.Atoi( Functions.Remove ( Functions.Left( VALUE, (int)( 1 ) ) ,  VALUE ) ) ) ; 
                                        __context__.SourceCodeLine = 303;
                                        // All 28 characters are taken whether or not the name
                                        // fills them. The NUL test below trims the name, and the
                                        // next fields always start at the same offset.
                                        TEMPVALUE  .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 28 ) ) ,  VALUE )  ) ; 
                                        __context__.SourceCodeLine = 305;
                                        // Find counts from 1, so a NUL at position 5 keeps the
                                        // first 4 characters. A NUL at position 1 leaves an empty
                                        // name. CPOS 0 means no NUL, and the whole 28-character
                                        // field is used.
                                        CPOS = (ushort) ( Functions.Find( "\0" , TEMPVALUE ) ) ; 
                                        __context__.SourceCodeLine = 306;
                                        if ( Functions.TestForTrue  ( ( CPOS)  ) ) 
                                            { 
                                            __context__.SourceCodeLine = 308;
                                            TEMPVALUE  .UpdateValue ( Functions.Left( TEMPVALUE, (int)( (CPOS - 1) ) )  ) ; 
                                            } 
                                        
                                        __context__.SourceCodeLine = 310;
                                        // PRESET_NAME__DOLLAR__ has slots 1 to 9 and is indexed
                                        // directly by the preset digit, so the reply for preset 3
                                        // sets slot 3.
                                        PRESET_NAME__DOLLAR__[ PRESETNR ]  .UpdateValue ( TEMPVALUE  ) ; 
                                        __context__.SourceCodeLine = 312;
                                        // During startup only the reply for preset 1 fills the
                                        // preset temperature, depth and volume outputs and ends
                                        // startup mode. Outside startup every 101_ reply fills
                                        // them. STARTUP queries preset 1 last, so the flag stays
                                        // set while presets 2 to 9 come in, and these outputs end
                                        // up showing preset 1.
                                        if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( ( Functions.TestForTrue  ( ( Functions.BoolToInt ( ( Functions.TestForTrue  ( ( GETTINGSTARTUPINFO)  ) && Functions.TestForTrue  ( ( Functions.BoolToInt (PRESETNR == 1) )) ))  ) ) || Functions.TestForTrue  ( ( Functions.Not( GETTINGSTARTUPINFO ))  ) ))  ) ) ) 
                                            { 
                                            __context__.SourceCodeLine = 314;
                                            // Popping continues right after the name field.
                                            // Example: fields "38080" followed by "005" eight
                                            // times set temperature 38, depth 80 and every preset
                                            // volume to 5.
                                            TEMPVALUE  .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 2 ) ) ,  VALUE )  ) ; 
                                            __context__.SourceCodeLine = 315;
                                            PRESET_DESIRED_TEMP__DOLLAR__  .Value = (ushort) ( Functions.Atoi( TEMPVALUE ) ) ; 
                                            __context__.SourceCodeLine = 317;
                                            TEMPVALUE  .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 3 ) ) ,  VALUE )  ) ; 
                                            __context__.SourceCodeLine = 318;
                                            PRESET_DESIRED_DEPTH__DOLLAR__  .Value = (ushort) ( Functions.Atoi( TEMPVALUE ) ) ; 
                                            __context__.SourceCodeLine = 320;
                                            TEMPVALUE  .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 3 ) ) ,  VALUE )  ) ; 
                                            __context__.SourceCodeLine = 321;
                                            PRESET_VOLUME_DISPENSER__DOLLAR__[ 1 ] .Value = (ushort) ( Functions.Atoi( TEMPVALUE ) ) ; 
                                            __context__.SourceCodeLine = 323;
                                            TEMPVALUE  .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 3 ) ) ,  VALUE )  ) ; 
                                            __context__.SourceCodeLine = 324;
                                            PRESET_VOLUME_DISPENSER__DOLLAR__[ 2 ] .Value = (ushort) ( Functions.Atoi( TEMPVALUE ) ) ; 
                                            __context__.SourceCodeLine = 326;
                                            TEMPVALUE  .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 3 ) ) ,  VALUE )  ) ; 
                                            __context__.SourceCodeLine = 327;
                                            PRESET_VOLUME_DISPENSER__DOLLAR__[ 3 ] .Value = (ushort) ( Functions.Atoi( TEMPVALUE ) ) ; 
                                            __context__.SourceCodeLine = 329;
                                            TEMPVALUE  .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 3 ) ) ,  VALUE )  ) ; 
                                            __context__.SourceCodeLine = 330;
                                            PRESET_VOLUME_DISPENSER__DOLLAR__[ 4 ] .Value = (ushort) ( Functions.Atoi( TEMPVALUE ) ) ; 
                                            __context__.SourceCodeLine = 332;
                                            TEMPVALUE  .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 3 ) ) ,  VALUE )  ) ; 
                                            __context__.SourceCodeLine = 333;
                                            PRESET_VOLUME_DISPENSER__DOLLAR__[ 5 ] .Value = (ushort) ( Functions.Atoi( TEMPVALUE ) ) ; 
                                            __context__.SourceCodeLine = 335;
                                            TEMPVALUE  .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 3 ) ) ,  VALUE )  ) ; 
                                            __context__.SourceCodeLine = 336;
                                            PRESET_VOLUME_DISPENSER__DOLLAR__[ 6 ] .Value = (ushort) ( Functions.Atoi( TEMPVALUE ) ) ; 
                                            __context__.SourceCodeLine = 338;
                                            TEMPVALUE  .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 3 ) ) ,  VALUE )  ) ; 
                                            __context__.SourceCodeLine = 339;
                                            PRESET_VOLUME_DISPENSER__DOLLAR__[ 7 ] .Value = (ushort) ( Functions.Atoi( TEMPVALUE ) ) ; 
                                            __context__.SourceCodeLine = 341;
                                            TEMPVALUE  .UpdateValue ( Functions.Remove ( Functions.Left( VALUE, (int)( 3 ) ) ,  VALUE )  ) ; 
                                            __context__.SourceCodeLine = 342;
                                            PRESET_VOLUME_DISPENSER__DOLLAR__[ 8 ] .Value = (ushort) ( Functions.Atoi( TEMPVALUE ) ) ; 
                                            __context__.SourceCodeLine = 343;
                                            GETTINGSTARTUPINFO = (ushort) ( 0 ) ; 
                                            } 
                                        
                                        } 
                                    
                                    else 
                                        {
                                        __context__.SourceCodeLine = 346;
                                        if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( ANSWERSIGNAL == "004_" ))  ) ) 
                                            { 
                                            __context__.SourceCodeLine = 348;
                                            // In a 004_ reply only the first character of VALUE is
                                            // read, as the active preset number. Nothing is
                                            // popped, since no other field follows.
                                            ACTIVE_PRESET_NR__DOLLAR__  .Value = (ushort) ( Functions.Atoi( Functions.Left( VALUE, (int)( 1 ) ) ) ) ; 
                                            } 
                                        
                                        else 
                                            {
                                            __context__.SourceCodeLine = 350;
                                            // The bare "OK_101\r" acknowledgement pulses
                                            // PRESETSAVED__DOLLAR__ for 200 hundredths, about two
                                            // seconds.
                                            if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( VALUE == "101\r" ))  ) ) 
                                                { 
                                                __context__.SourceCodeLine = 352;
                                                Functions.Pulse ( 200, PRESETSAVED__DOLLAR__ ) ; 
                                                } 
                                            
                                            }
                                        
                                        }
                                    
                                    }
                                
                                }
                            
                            }
                        
                        }
                    
                    }
                
                }
            
            __context__.SourceCodeLine = 355;
            // Once the 302 frame for a preset has gone out, the queue stays held until the device
            // reports state 6, which is shown as "Empty". Frames queued before it still go.
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( ( Functions.TestForTrue  ( ( EMPTYINGFORPRESET)  ) && Functions.TestForTrue  ( ( Functions.BoolToInt (BATHOMATIC_STATUS == 6) )) ) ))  ) ) 
                { 
                __context__.SourceCodeLine = 357;
                EMPTYINGFORPRESET = (ushort) ( 0 ) ; 
                } 
            
            __context__.SourceCodeLine = 359;
            // A reply showing state 6 is not the only way out of this hold. WAITER_CallbackFn also
            // sets SENDOK when a partial reply times out, which lets the drain loop send its next
            // frame.
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( ( Functions.TestForTrue  ( ( Functions.Not( EMPTYINGFORPRESET ))  ) || Functions.TestForTrue  ( ( Functions.BoolToInt (SENDCOMMAND != "BOM2_302!\r") )) ) ))  ) ) 
                { 
                __context__.SourceCodeLine = 361;
                SENDOK = (ushort) ( 1 ) ; 
                } 
            
            } 
        
        else 
            {
            __context__.SourceCodeLine = 367;
            // Replies whose first part is not "OK_" are not decoded, but they still release the
            // next queued frame.
            SENDOK = (ushort) ( 1 ) ; 
            } 
        
        
        }
        
    /// <summary>
    /// Builds frames from FRAME_COMMAND__DOLLAR__, FRAME_PARAMETER__DOLLAR__ and the new-bath
    /// analog inputs and hands them to the outgoing queue. TYPE 1 ends the frame with "?", and any
    /// other value with "!". Commands 300 and 305 first append extra frames straight to
    /// COMMANDSTRING, so those go out ahead of CMD. Example: command "101", parameter "_2" and TYPE
    /// 1 give "BOM2_101_2?\r".
    /// </summary>
    private void SEND (  SplusExecutionContext __context__, ushort TYPE )
        { 
        CrestronString CMD;
        CMD  = new CrestronString( Crestron.Logos.SplusObjects.CrestronStringEncoding.eEncodingASCII, 255, this );
        
        CrestronString FRAMEEND;
        // FRAMEEND holds exactly one character, the "?" or "!" placed before the CR of the frames
        // built below.
        FRAMEEND  = new CrestronString( Crestron.Logos.SplusObjects.CrestronStringEncoding.eEncodingASCII, 1, this );
        
        
        __context__.SourceCodeLine = 378;
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( TYPE == 1 ))  ) ) 
            { 
            __context__.SourceCodeLine = 380;
            FRAMEEND  .UpdateValue ( "?"  ) ; 
            } 
        
        else 
            { 
            __context__.SourceCodeLine = 384;
            FRAMEEND  .UpdateValue ( "!"  ) ; 
            } 
        
        __context__.SourceCodeLine = 387;
        // For command 300, a 001 frame with the new temperature and depth and a 002 frame with the
        // eight dispenser volumes are queued first, and the 300 frame built below follows them.
        // The d2 and d3 formats pad with leading zeros. Example: temperature 38, depth 80 and
        // every dispenser at 5 queue "BOM2_001_38080000!\r", then
        // "BOM2_002_005005005005005005005005!\r", then "BOM2_300!\r" for TYPE 2 with no parameter.
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt (FRAME_COMMAND__DOLLAR__ == "300") ))  ) 
            { 
            __context__.SourceCodeLine = 389;
            MakeString ( CMD , "BOM2_001_{0:d2}{1:d3}000!\rBOM2_002_{2:d3}{3:d3}{4:d3}{5:d3}{6:d3}{7:d3}{8:d3}{9:d3}!\r", (short)NEW_BATH_TEMP__DOLLAR__.UshortValue, (short)NEW_BATH_DEPTH__DOLLAR__.UshortValue, (short)NEW_BATH_DISP__DOLLAR__[ 1 ] .UshortValue, (short)NEW_BATH_DISP__DOLLAR__[ 2 ] .UshortValue, (short)NEW_BATH_DISP__DOLLAR__[ 3 ] .UshortValue, (short)NEW_BATH_DISP__DOLLAR__[ 4 ] .UshortValue, (short)NEW_BATH_DISP__DOLLAR__[ 5 ] .UshortValue, (short)NEW_BATH_DISP__DOLLAR__[ 6 ] .UshortValue, (short)NEW_BATH_DISP__DOLLAR__[ 7 ] .UshortValue, (short)NEW_BATH_DISP__DOLLAR__[ 8 ] .UshortValue) ; 
            __context__.SourceCodeLine = 392;
            // These frames are appended whether or not a drain is running. When PROCESSCOMMAND
            // starts, it adds CMD after them, so they are sent first.
            COMMANDSTRING  .UpdateValue ( COMMANDSTRING + CMD  ) ; 
            } 
        
        else 
            {
            __context__.SourceCodeLine = 394;
            // Command 305 first queues a 302 frame and holds sending after it until the bath reports empty.
            // When the bath is already empty (state 6), the hold is skipped.
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( ( Functions.TestForTrue  ( ( Functions.BoolToInt (FRAME_COMMAND__DOLLAR__ == "305") )) && Functions.TestForTrue  ( ( Functions.BoolToInt (BATHOMATIC_STATUS != 6) )) ))  ) ) ) 
                { 
                __context__.SourceCodeLine = 396;
                COMMANDSTRING  .UpdateValue ( COMMANDSTRING + "BOM2_302!\r"  ) ; 
                __context__.SourceCodeLine = 397;
                EMPTYINGFORPRESET = (ushort) ( 1 ) ; 
                } 
            
            } 
        
        __context__.SourceCodeLine = 401;
        // FRAME_COMMAND__DOLLAR__ keeps at most 9 characters, exactly the length of this string.
        // For this command, CMD becomes two frames: the command frame, then a 101 frame. In the
        // 101 frame the parameter and a fixed filler run come before temperature 2, depth 3 and
        // eight 3-digit volumes.
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt (FRAME_COMMAND__DOLLAR__ == "800_34563") ))  ) 
            { 
            __context__.SourceCodeLine = 403;
            MakeString ( CMD , "BOM2_{0}{1}\rBOM2_101{2}\u0001\u0001\u0001\u0001\u0001\u0001\u0001\u0001\u0001\u0001\u0001\u0001\u0001\u0001\u0001\u0001\u0001\u0001\u0001\u0001\u0001\u0001\u0001\u0001\u0001\u0001\u0001\u0001{3:d2}{4:d3}{5:d3}{6:d3}{7:d3}{8:d3}{9:d3}{10:d3}{11:d3}{12:d3}{13}\r" , FRAME_COMMAND__DOLLAR__ , FRAMEEND , FRAME_PARAMETER__DOLLAR__ , (short)NEW_BATH_TEMP__DOLLAR__.UshortValue , (short)NEW_BATH_DEPTH__DOLLAR__.UshortValue , (short)NEW_BATH_DISP__DOLLAR__[ 1 ] .UshortValue , (short)NEW_BATH_DISP__DOLLAR__[ 2 ] .UshortValue , (short)NEW_BATH_DISP__DOLLAR__[ 3 ] .UshortValue , (short)NEW_BATH_DISP__DOLLAR__[ 4 ] .UshortValue , (short)NEW_BATH_DISP__DOLLAR__[ 5 ] .UshortValue , (short)NEW_BATH_DISP__DOLLAR__[ 6 ] .UshortValue , (short)NEW_BATH_DISP__DOLLAR__[ 7 ] .UshortValue , (short)NEW_BATH_DISP__DOLLAR__[ 8 ] .UshortValue , FRAMEEND ) ; 
            } 
        
        else 
            {
            __context__.SourceCodeLine = 408;
            // Every other command becomes a single frame, e.g. command "003", no parameter and
            // TYPE 1 give "BOM2_003?\r".
            MakeString ( CMD , "BOM2_{0}{1}{2}\r" , FRAME_COMMAND__DOLLAR__ , FRAME_PARAMETER__DOLLAR__ , FRAMEEND ) ; 
            } 
        
        __context__.SourceCodeLine = 411;
        // With no drain running, PROCESSCOMMAND runs on this handler's thread and returns only
        // once the whole queue has been sent. Otherwise CMD is appended, and the running loop
        // picks it up from COMMANDSTRING.
        if ( Functions.TestForTrue  ( ( Functions.Not( PROCESSINGCOMMANDS ))  ) ) 
            { 
            __context__.SourceCodeLine = 413;
            PROCESSCOMMAND (  __context__ , CMD) ; 
            } 
        
        else 
            {
            __context__.SourceCodeLine = 417;
            COMMANDSTRING  .UpdateValue ( COMMANDSTRING + CMD  ) ; 
            } 
        
        
        }
        
    /// <summary>
    /// Enters startup mode and replaces anything queued with twelve fixed frames: 101 queries for
    /// presets 2 to 9 and then 1, one 801 frame, and 001 and 003 queries. Together they are 140
    /// characters, which fits the 255-character queue. Preset 1 is asked last because its 101_
    /// reply clears GETTINGSTARTUPINFO, and the flag has to stay set while the other presets
    /// answer.
    /// </summary>
    private void STARTUP (  SplusExecutionContext __context__ )
        { 
        CrestronString STARTUPFRAMES;
        STARTUPFRAMES  = new CrestronString( Crestron.Logos.SplusObjects.CrestronStringEncoding.eEncodingASCII, 255, this );
        
        
        __context__.SourceCodeLine = 426;
        GETTINGSTARTUPINFO = (ushort) ( 1 ) ; 
        __context__.SourceCodeLine = 427;
        // Frames still waiting in the queue are discarded rather than sent, so the startup frames
        // are the first to go.
        COMMANDSTRING  .UpdateValue ( ""  ) ; 
        __context__.SourceCodeLine = 428;
        STARTUPFRAMES  .UpdateValue ( "BOM2_101_2?\rBOM2_101_3?\rBOM2_101_4?\rBOM2_101_5?\rBOM2_101_6?\rBOM2_101_7?\rBOM2_101_8?\rBOM2_101_9?\rBOM2_101_1?\rBOM2_801_1!\rBOM2_001?\rBOM2_003?\r"  ) ; 
        __context__.SourceCodeLine = 429;
        // STARTUPFRAMES is passed to PROCESSCOMMAND, which appends it to the now empty queue and
        // drains it. This call returns only after every startup frame has been sent.
        PROCESSCOMMAND (  __context__ , STARTUPFRAMES) ; 
        
        
        }
        
    /// <summary>
    /// Runs on each change of the RX buffer and drains it in one loop. RXOK is 0 while the loop
    /// runs, so a change event arriving meanwhile returns at once, and its bytes are handled by the
    /// loop already running. Each pass cuts one CR-terminated reply, clears a recognised fragment,
    /// or drops one stray leading character. When the buffer starts with "O" but has no CR yet,
    /// nothing is removed, and the loop keeps testing until more bytes arrive or WAITER clears the
    /// buffer.
    /// </summary>
    object RX__DOLLAR___OnChange_3 ( Object __EventInfo__ )
    
        { 
            Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
            try
            {
            SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
            CrestronString CURRENTCOMMAND;
            CURRENTCOMMAND  = new CrestronString( Crestron.Logos.SplusObjects.CrestronStringEncoding.eEncodingASCII, 255, this );
            
            CrestronString VALUE;
            VALUE  = new CrestronString( Crestron.Logos.SplusObjects.CrestronStringEncoding.eEncodingASCII, 255, this );
            
                
                __context__.SourceCodeLine = 460;
                if ( Functions.TestForTrue  ( ( RXOK)  ) ) 
                    { 
                    __context__.SourceCodeLine = 462;
                    RXOK = (ushort) ( 0 ) ; 
                    __context__.SourceCodeLine = 463;
                    while ( Functions.TestForTrue  ( ( Functions.Length( RX__DOLLAR__ ))  ) ) 
                        { 
                        __context__.SourceCodeLine = 465;
                        // The first pass that finds data arms a two-second WAITER, and WAITING
                        // keeps later passes from arming it again. If no CR-terminated reply turns
                        // up in time, the whole buffer is thrown away and SENDOK is released.
                        if ( Functions.TestForTrue  ( ( Functions.Not( WAITING ))  ) ) 
                            { 
                            __context__.SourceCodeLine = 467;
                            WAITING = (ushort) ( 1 ) ; 
                            __context__.SourceCodeLine = 468;
                            CreateWait ( "WAITER" , 200 , WAITER_Callback ) ;
                            } 
                        
                        __context__.SourceCodeLine = 476;
                        if ( Functions.TestForTrue  ( ( Functions.Find( "\r" , RX__DOLLAR__ ))  ) ) 
                            { 
                            __context__.SourceCodeLine = 478;
                            CancelWait ( "WAITER" ) ; 
                            __context__.SourceCodeLine = 479;
                            WAITING = (ushort) ( 0 ) ; 
                            __context__.SourceCodeLine = 480;
                            // CURRENTCOMMAND keeps the CR, which is why it is compared against
                            // "OK_998\r" and why PROCESSRESPONSE sees replies ending in CR.
                            CURRENTCOMMAND  .UpdateValue ( Functions.Remove ( "\r" , RX__DOLLAR__ )  ) ; 
                            __context__.SourceCodeLine = 481;
                            // Replies starting "OK_9" are passed on only when they are exactly
                            // "OK_998\r" and KEEPALIVE is 0. Every other reply is always passed
                            // on. Example: "OK_998\r" with KEEPALIVE 0 is processed and sets
                            // KEEPALIVE. A second "OK_998\r" arriving before the next 001_ or 801_
                            // reply clears KEEPALIVE is dropped.
                            if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( ( Functions.TestForTrue  ( ( Functions.BoolToInt ( Functions.Left( CURRENTCOMMAND, (int)( 4 ) ) != "OK_9" )) ) || Functions.TestForTrue  ( ( Functions.BoolToInt ( ( Functions.TestForTrue  ( ( Functions.BoolToInt (CURRENTCOMMAND == "OK_998\r") )) && Functions.TestForTrue  ( ( Functions.Not( KEEPALIVE ))  ) ) )) ) ))  ) ) ) 
                                { 
                                __context__.SourceCodeLine = 483;
                                if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( Functions.Left( CURRENTCOMMAND, (int)( 4 ) ) == "OK_9" ))  ) ) 
                                    { 
                                    __context__.SourceCodeLine = 485;
                                    KEEPALIVE = (ushort) ( 1 ) ; 
                                    } 
                                
                                __context__.SourceCodeLine = 487;
                                PROCESSRESPONSE (  __context__ , CURRENTCOMMAND) ; 
                                } 
                            
                            __context__.SourceCodeLine = 489;
                            // After any "OK_9" reply, processed or not, the rest of the buffer is
                            // cleared with it, so bytes that arrived behind it are never decoded.
                            if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( Functions.Left( CURRENTCOMMAND, (int)( 4 ) ) == "OK_9" ))  ) ) 
                                { 
                                __context__.SourceCodeLine = 491;
                                Functions.ClearBuffer ( RX__DOLLAR__ ) ; 
                                } 
                            
                            } 
                        
                        else 
                            {
                            __context__.SourceCodeLine = 494;
                            // The buffer must equal this text exactly, with no CR. It is then
                            // discarded, and if WAITERRESEND has fired since the last frame went
                            // out, SENDCOMMAND is written to TX__DOLLAR__ again.
                            if ( Functions.TestForTrue  ( ( Functions.BoolToInt (RX__DOLLAR__ == "BATHOMATIC2") ))  ) 
                                { 
                                __context__.SourceCodeLine = 496;
                                CancelWait ( "WAITER" ) ; 
                                __context__.SourceCodeLine = 497;
                                WAITING = (ushort) ( 0 ) ; 
                                __context__.SourceCodeLine = 498;
                                Functions.ClearBuffer ( RX__DOLLAR__ ) ; 
                                __context__.SourceCodeLine = 499;
                                if ( Functions.TestForTrue  ( ( RECONNECT)  ) ) 
                                    { 
                                    __context__.SourceCodeLine = 501;
                                    MakeString ( TX__DOLLAR__ , "{0}", SENDCOMMAND  ) ; 
                                    } 
                                
                                } 
                            
                            else 
                                {
                                __context__.SourceCodeLine = 504;
                                // A bare "OK_9" fragment without a CR is discarded as a whole.
                                if ( Functions.TestForTrue  ( ( Functions.BoolToInt (RX__DOLLAR__ == "OK_9") ))  ) 
                                    { 
                                    __context__.SourceCodeLine = 506;
                                    Functions.ClearBuffer ( RX__DOLLAR__ ) ; 
                                    } 
                                
                                else 
                                    {
                                    __context__.SourceCodeLine = 510;
                                    // A leading character other than "O" cannot start a reply, so
                                    // GetC drops it, one character per pass. Example: a stray line
                                    // feed before "OK_..." is removed, and the next pass sees
                                    // "OK_".
                                    if ( Functions.TestForTrue  ( ( Functions.Not( Functions.BoolToInt ( Functions.Left( RX__DOLLAR__, (int)( 1 ) ) == "O" ) ))  ) ) 
                                        { 
                                        __context__.SourceCodeLine = 512;
                                        VALUE  .UpdateValue ( Functions.Chr (  (int) ( Functions.GetC( RX__DOLLAR__ ) ) )  ) ; 
                                        } 
                                    
                                    }
                                
                                }
                            
                            }
                        
                        
                        __context__.SourceCodeLine = 463;
                        } 
                    
                    __context__.SourceCodeLine = 517;
                    // RXOK is restored only once the buffer is empty, so the next change event
                    // starts a fresh drain.
                    RXOK = (ushort) ( 1 ) ; 
                    } 
                
            
            }
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler( __SignalEventArg__ ); }
            return this;
            
        }
        
    /// <summary>
    /// Fires when a partial reply has stayed in RX for about two seconds without a CR. It clears
    /// the buffer, writes a trace line and sets SENDOK. A PROCESSCOMMAND loop waiting for that
    /// reply then sends its next frame instead of waiting on.
    /// </summary>
    public void WAITER_CallbackFn( object stateInfo )
    {
    
        try
        {
            Wait __LocalWait__ = (Wait)stateInfo;
            SplusExecutionContext __context__ = SplusThreadStartCode(__LocalWait__);
            __LocalWait__.RemoveFromList();
            
            
            __context__.SourceCodeLine = 470;
            WAITING = (ushort) ( 0 ) ; 
            __context__.SourceCodeLine = 471;
            Functions.ClearBuffer ( RX__DOLLAR__ ) ; 
            __context__.SourceCodeLine = 472;
            Trace( "!!!!!!  Buffer cleared !!!!!!!!!!!!!") ; 
            __context__.SourceCodeLine = 473;
            SENDOK = (ushort) ( 1 ) ; 
            
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(); }
        
        
    }
        
    }
}
