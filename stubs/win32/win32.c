/* Stand-in for user32.dll and shell32.dll, which Mono on Linux loads as libuser32.so and
 * libshell32.so: both are built from this file. Only the functions that run here. */
#include <stdlib.h>
#include <string.h>
#include <X11/Xlib.h>

/* The touch signature when TOUCH_SCREEN=1, a stand-in touch screen, else 0. */
long GetMessageExtraInfo( void ) {
    const char *touch = getenv( "TOUCH_SCREEN" );
    return touch && strcmp( touch, "1" ) == 0 ? 0xFF515700 : 0;
}

/* Under Mono a window handle is its X window: the message goes there as the X event that Mono
 * posts its own messages with, which leaves X's double-click tracking alone. */
long SendMessage( Window window, int msg, unsigned int wParam, int lParam ) {
    static Display *display;
    XEvent event;
    if (!display) {
        display = XOpenDisplay( NULL );
    }
    memset( &event, 0, sizeof event );
    event.xclient.type = ClientMessage;
    event.xclient.window = window;
    event.xclient.message_type = XInternAtom( display, "_SWF_PostMessageAtom", False );
    event.xclient.format = 32;
    event.xclient.data.l[ 0 ] = window;
    event.xclient.data.l[ 1 ] = msg;
    event.xclient.data.l[ 2 ] = wParam;
    event.xclient.data.l[ 3 ] = lParam;
    XSendEvent( display, window, False, 0, &event );
    XFlush( display );
    return 0;
}

/* X sends no WM_DROPFILES. */
void DragAcceptFiles( Window window, int accept ) {
}
