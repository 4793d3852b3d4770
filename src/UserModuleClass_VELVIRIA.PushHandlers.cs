/*
 * Connects three digital inputs to the protocol. A push on STARTUPPROCEDURE__DOLLAR__ runs
 * STARTUP, but only while CONNECTED__DOLLAR__ is high. A push on SEND_QUERY__DOLLAR__ sends the
 * current frame inputs as a "?" query, and a push on SEND_COMMAND__DOLLAR__ sends them as a "!"
 * command. Each handler runs its body inside the module's catch and finally handlers and returns
 * the module itself. Because STARTUP and SEND may call PROCESSCOMMAND, a push handler can stay
 * busy until the whole outgoing queue has been drained.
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
    public partial class UserModuleClass_VELVIRIA
    {
        object STARTUPPROCEDURE__DOLLAR___OnPush_0 ( Object __EventInfo__ )
        
            { 
                Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
                try
                {
                SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
                
                    
                    __context__.SourceCodeLine = 439;
                    // A push while CONNECTED__DOLLAR__ is low does nothing, and nothing is kept
                    // for later. The input has to be pushed again once the link is up.
                    if ( Functions.TestForTrue  ( ( CONNECTED__DOLLAR__  .Value)  ) ) 
                        { 
                        __context__.SourceCodeLine = 441;
                        STARTUP (  __context__  ) ; 
                        } 
                    
                    
                }
                catch(Exception e) { ObjectCatchHandler(e); }
                finally { ObjectFinallyHandler( __SignalEventArg__ ); }
                return this;
                
            }
            
        object SEND_QUERY__DOLLAR___OnPush_1 ( Object __EventInfo__ )
        
            { 
                Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
                try
                {
                SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
                
                    
                    __context__.SourceCodeLine = 447;
                    // TYPE 1 makes SEND end the frame with "?".
                    SEND (  __context__ , (ushort)( 1 )) ; 
                    
                    
                }
                catch(Exception e) { ObjectCatchHandler(e); }
                finally { ObjectFinallyHandler( __SignalEventArg__ ); }
                return this;
                
            }
            
        object SEND_COMMAND__DOLLAR___OnPush_2 ( Object __EventInfo__ )
        
            { 
                Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
                try
                {
                SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
                
                    
                    __context__.SourceCodeLine = 452;
                    // TYPE 2, like any value other than 1, makes SEND end the frame with "!".
                    SEND (  __context__ , (ushort)( 2 )) ; 
                    
                    
                }
                catch(Exception e) { ObjectCatchHandler(e); }
                finally { ObjectFinallyHandler( __SignalEventArg__ ); }
                return this;
                
            }
            
    }
}
