/*
 * Bit flags for the keyboard modifiers, keypad, auto-repeat and mouse buttons of an input event.
 * Each member is a separate bit, so members combine with bitwise OR; for example, Shift plus
 * Control is 3.
 */
using System;

namespace PDFiumCore {
    [Flags]
    internal enum FWL_EVENTFLAG {
        FWL_EVENTFLAG_ShiftKey = 1 << 0,
        FWL_EVENTFLAG_ControlKey = 1 << 1,
        FWL_EVENTFLAG_AltKey = 1 << 2,
        FWL_EVENTFLAG_MetaKey = 1 << 3,
        FWL_EVENTFLAG_KeyPad = 1 << 4,
        FWL_EVENTFLAG_AutoRepeat = 1 << 5,
        FWL_EVENTFLAG_LeftButtonDown = 1 << 6,
        FWL_EVENTFLAG_MiddleButtonDown = 1 << 7,
        FWL_EVENTFLAG_RightButtonDown = 1 << 8
    }
}
