/*
 * Runs a text adventure inside a WPF user control. Enter in the text box sends the typed command
 * to a parser, which turns it into a verb number and a noun code; a verb handler then changes the
 * shared game state, the room is described again and the control repaints. All state sits in a few
 * fields: the place table with its exit numbers, the object table whose room field says where each
 * object is (0 for out of play, 15 for carried), the current place, two puzzle flags and a turn
 * countdown. Handlers report by appending to one action log, which is drawn above the input box
 * under the room description. Ending the adventure hides the input box, and LoadGame shows it
 * again after a successful load.
 */
using System;
using System.Linq;
using System.IO;
using Microsoft.Win32;
using System.Windows.Input;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace TankerTrain
{
    /// <summary>
    /// Interaction logic for MainUserControl.xaml
    /// </summary>
    public partial class MainUserControl : UserControl
    {
        #region Locals

        /// <summary>
        /// Window that hosts this control. It is used only to enable or disable its save menu item,
        /// and each use checks it for null first.
        /// </summary>
        public MainWindow owner;
        /// <summary>
        /// Rebuilt from scratch by show_room after every command, so it always describes the
        /// current place.
        /// </summary>
        string szRoomDescription;
        /// <summary>
        /// Running log of prompts, echoed commands and replies. Handlers only append to it, and
        /// trim_action_text cuts old lines from the front once it passes 2048 characters.
        /// </summary>
        string szActionDescription;
        /// <summary>
        /// One location: its text and six destination place numbers, where 0 means there is no exit
        /// in that direction.
        /// </summary>
        struct place
        {
            public string name;
            public int[] exit;
            public place( string theName, int north, int south, int east, int west, int up, int down)
            {
                // Slots are ordered north, south, east, west, up, down. This matches verbs 1 to 6
                // minus one, NounType directions minus one, and the name list in show_room.
                exit = new int[6];
                name = theName;
                exit[0] = north;    exit[1] = south;    exit[2] = east;    exit[3] = west;    exit[4] = up;    exit[5] = down;
            }
        };
        /// <summary>
        /// Indexed by place number 0 to 14. Entry 0 is a blank place, so an exit value of 0 can
        /// mean no exit.
        /// </summary>
        place[] p;
        /// <summary>
        /// An object and where it is. A room of 0 takes it out of play, and 15, one past the last
        /// place, means the player carries it.
        /// </summary>
        struct adventure_object
        {
            public string name;
            public int room;
            public adventure_object( string theName, int startingRoom )
            {
                name = theName;
                room = startingRoom;
            }
        };
        /// <summary>
        /// Indexed by the object numbers that handlers use directly. Several entries are states of
        /// one thing, such as the closed and open window or the three beakers; handlers swap them
        /// by moving the old state to room 0 as the new one appears.
        /// </summary>
        adventure_object[] ob;
        /// <summary>
        /// Current place number. move_dir changes it through the exit table, and several handlers
        /// set it directly.
        /// </summary>
        int cp;
        /// <summary>
        /// Flipped by TURN VALVE. When the unstable solution is poured on the bomb, true means the
        /// train is saved and false means it explodes.
        /// </summary>
        bool turnedValve;
        /// <summary>
        /// Set by rubbing the ashes, and changed otherwise only by starting or loading a game.
        /// show_room kills a player who is in place 3 while it is false.
        /// </summary>
        bool rubbedAshes;
        /// <summary>
        /// Turns left before the bomb goes off. Each recognised command costs one, the countdown is
        /// shown from 20 down, and reaching 0 ends the game.
        /// </summary>
        int turnsRemaining;

        /// <summary>
        /// Each value is an index into the NOUN table in input_command, so the entries must stay in
        /// that table's order. Handlers also rely on the order: the six directions come first so
        /// (int)noun - 1 gives an exit slot, and verb_take treats everything up to LABO as fixed
        /// scenery.
        /// </summary>
        enum NounType
        {
            none = 0,
            NORT, SOUT, EAST, WEST, UP,
            DOWN, WIND, FIRE, DOOR, BODY,
            ASHE, PILE, VENT, GUAR, LADD,
            VALV, TEST, TUBE, LAB, LABO,
            BADG, CARD, NOTE, LEAF, META,
            EXTI, KEY, BOMB, BEAK, WATE,
            SOLU, SEAT, ROD,
            GAME, INVE, GUN, PIST,
            /// <summary>
            /// Sentinel one past the last real noun; the noun search stops here.
            /// </summary>
            last
        };
        /// <summary>
        /// Raw words of the last command. They are echoed in replies such as "X what?" and used for
        /// the exact GET and PUT checks.
        /// </summary>
        string verb_str;
        string noun_str;
        
        #endregion Locals
        #region MainUserControl

        /// <summary>
        /// The tables must be built before show_room, which indexes them. The intro text is then
        /// assigned to the log, replacing its contents.
        /// </summary>
        public MainUserControl()
        {
            InitializeComponent();

            initialize_game();
            show_room();
            szActionDescription = "The newest American train travels at over 400 miles per hour, and you're on it.\n" +
                                  "This started as a vacation from the FBI, but soon became a vital mission when\n" +
                                  "you heard a nearby scream followed by quickly scampering footsteps.\n";
            // Puts the caret in the command box so the player can type at once.
            textBox1.Focus();
        }

        /// <summary>
        /// All text is drawn here in code, and this runs again whenever a command invalidates the
        /// control.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            DrawContents(drawingContext);
        }
        /// <summary>
        /// Drops whole lines from the front until the log is at most 2048 characters. For example,
        /// a 2100-character log whose first line is 60 characters with its newline drops to 2040
        /// and stops. If no newline is left, it returns with the text still long.
        /// </summary>
        private void trim_action_text()
        {
            while(szActionDescription.Length > 2048)
            {
                int index = szActionDescription.IndexOf('\n');
                if( index == -1 ) return;
                szActionDescription = szActionDescription.Substring(index + 1);
            }
        }
        /// <summary>
        /// Sets every table, the current place and the flags to their starting values. It does not
        /// touch the action log.
        /// </summary>
        private void initialize_game()
        {
            p = new place[15];
            // Unused padding, so that an exit value of 0 can mean no exit.
            p[0] = new place("",                                       0, 0, 0, 0,  0, 0 );
            p[1] = new place("You are in a comfortable seat",          0, 0, 0, 0,  0, 0 );
            p[2] = new place("You are in a passenger car",             0, 0, 0, 0,  0, 0 );
            // Being here without sooty hands kills the player; see the check at the end of
            // show_room.
            p[3] = new place("You're hanging on the side of the passenger car",0, 0, 1, 0, 4, 0);
            p[4] = new place("You're on top of the car",               0, 6, 0, 0,  0, 3 );
            p[5] = new place("You are in the engine room",             0, 2, 14,0,  0, 0 );
            p[6] = new place("You're on top of a car",                 4, 0, 0, 0,  0, 0 );
            p[7] = new place("You are in a passenger car",             0, 8, 0, 0,  6, 0 );
            p[8] = new place("You are in a passenger car",             7, 0, 0, 0,  0, 0 );
            p[9] = new place("You're on the north side of the tanker car",8,10, 0, 0,  0, 0 );
            p[10 ]=new place("You're on the south side of the tanker car",9,11, 0, 0,  0, 0 );
            p[11]= new place("You are in the caboose",                 10, 0, 0, 0,  0, 0 );
            // No exit leads into the laboratory. verb_jump moves the player here from the caboose
            // when the ladder rod is carried.
            p[12]= new place("You are in a miniature laboratory",       0, 0, 0, 0,  0, 11 );
            p[13]= new place("You're on top of the tanker car",         0, 0, 0, 0,  0, 9 );
            p[14]= new place("You're on a ledge outside the engine room",0,0, 0, 5,  0, 0 );

            // Starting place of each object. 0 means not yet in play, and the pistol and badge
            // start in room 15, already carried.
            ob = new adventure_object[34];
            ob[0]= new adventure_object("",                       0 );
            ob[1]= new adventure_object("Closed window",          1 );
            ob[2]= new adventure_object("Open window",            0 );
            ob[3]= new adventure_object("Coal burning fireplace", 5 );
            ob[4]= new adventure_object("Closed door",            2 );
            ob[5]= new adventure_object("Dead body",              2 );
            ob[6]= new adventure_object("Extinguished fireplace", 0 );
            ob[7]= new adventure_object("Pile of ashes",          0 );
            ob[8]= new adventure_object("Closed air vent",        6 );
            ob[9]= new adventure_object("Open air vent",          0 );
            ob[10]=new adventure_object("Security guard",         7 );
            ob[11]=new adventure_object("Security guard",         8 );
            ob[12]=new adventure_object("Tanker car door",        8 );
            ob[13]=new adventure_object("Ladder",                 9 );
            ob[14]=new adventure_object("Large valve",           13 );
            ob[15]=new adventure_object("3 test tubes",          12 );
            ob[16]=new adventure_object("Upstairs laboratory",   11 );
            ob[17]=new adventure_object("Corroded ladder",       11 );
            ob[18]=new adventure_object("Credit card",            0 );
            ob[19]=new adventure_object("Note",                   0 );
            ob[20]=new adventure_object("Leaflet",                0 );
            ob[21]=new adventure_object("Flat and deformed metal",0 );
            ob[22]=new adventure_object("Fire extinguisher",     14 );
            ob[23]=new adventure_object("Security key",           0 );
            ob[24]=new adventure_object("Time bomb",             10 );
            ob[25]=new adventure_object("Empty beaker",          12 );
            ob[26]=new adventure_object("Beaker of water",        0 );
            ob[27]=new adventure_object("Beaker of unstable solution",0);
            ob[28]=new adventure_object("Single shot pistol",    15 );
            ob[29]=new adventure_object("FBI badge",             15 );
            ob[30]=new adventure_object("Rod from ladder",        0 );
            ob[31]=new adventure_object("Empty pistol",           0 );
            ob[32]=new adventure_object("Dead guard impostor",    0 );
            ob[33]=new adventure_object("Comfy seat",             2 );

            // The player starts in the seat with 90 turns left.
            cp = 1;
            turnedValve = false;
            rubbedAshes = false;
            turnsRemaining = 90;
        }

        private void show_room()
        {
            // Names in exit-slot order.
            string[] direction = { "North", "South", "East", "West", "Up", "Down" };

            szRoomDescription = p[cp].name + ".";

            bool foundOne = false;
            int lineLength = 0;
            // Lists objects in the current place, starting from index 1, and wraps before a line
            // would pass 77 characters. Each name adds its length plus 3 for the ".  " after it.
            // For example, at lineLength 70 the 13-character "Closed window" gives 83, so a
            // newline comes first.
            for (int i = 1; i < ob.Length; i++)
            {
                if (ob[i].room == cp)
                {
                    if (!foundOne)
                    {
                        szRoomDescription += "  Visible items:\n\n";
                        foundOne = true;
                    }
                    if (ob[i].name.Length + lineLength > 77)
                    {
                        szRoomDescription += "\n";
                        lineLength = 0;
                    }
                    szRoomDescription = szRoomDescription + ob[i].name + ".  ";
                    lineLength += ob[i].name.Length + 3;
                }
            }
            foundOne = false;
            // Only non-zero exits are listed, in north, south, east, west, up, down order.
            for (int i = 0; i <= 5; i++)
            {
                if (p[cp].exit[i] != 0)
                {
                    if (!foundOne)
                    {
                        szRoomDescription += "\n\nObvious exits:";
                        foundOne = true;
                    }
                    szRoomDescription = szRoomDescription + " " + direction[i];
                }
            }
            // This runs after every command and every load, so any way of arriving in place 3
            // without sooty hands ends the game right here.
            if (cp == 3 && !rubbedAshes)
            {
                szActionDescription += "You lost your grip and fell!  You're dead!\n";
                adventure_over();
            }
        }

        /// <summary>
        /// Draws the log so that its last line sits 5 pixels above the input box and earlier lines
        /// stack upward. It then paints a white band over the top and draws the room description in
        /// it, which hides any old log lines that climb that high. The band must come after the log
        /// and before the description for that covering to work.
        /// </summary>
        private void DrawContents(DrawingContext dc)
        {
	        // draw action text and room description
	        Point offset = textBox1.TranslatePoint( new Point(0, 0 ), this);
            FormattedText text = new FormattedText( szActionDescription,
                        System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, new Typeface("Verdana"), 12, Brushes.Black );
            dc.DrawText(text, new Point(5, offset.Y - text.Height - 5));
            text = new FormattedText( szRoomDescription,
                        System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, new Typeface("Verdana"), 12, Brushes.Black );
            // white out the background
            dc.DrawRectangle( Brushes.White, null, new Rect(0, 0, 2000, text.Height+12) );

            dc.DrawText(text, new Point(5, 5));
            // Separator under the room description, 10 pixels below its top-left text origin plus
            // its height.
            dc.DrawLine(new Pen(Brushes.Black, 1), new Point(0, text.Height + 10), new Point(2000, text.Height + 10));

	        // prompt if there was input
	        if( textBox1.Visibility == Visibility.Visible )
            {
                // Drawn beside the input box only while the box is visible, so the prompt vanishes
                // when the adventure ends.
                text = new FormattedText( "  ------> What now? ",
                        System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, new Typeface("Verdana"), 12, Brushes.Black );
                dc.DrawText(text, new Point(5, offset.Y + 4));
            }
        }
        /// <summary>
        /// One turn per Enter: parse, run the command if parsing accepted it, clear the box, trim
        /// the log and repaint. Rejected input is still echoed in the log by the parser.
        /// </summary>
        private void textBox1_KeyDown(object sender, KeyEventArgs e)
        {
	        if( e.Key == Key.Enter )
            {
		        string szPlayerInput = textBox1.Text;
                int verb; NounType noun;

		        if( input_command(szPlayerInput, out verb, out noun) )
			        do_command(verb, noun);

		        textBox1.Text = string.Empty;

		        trim_action_text();
		        InvalidateVisual();	// This tells OnRender to draw right away.
	        }
        }

        /// <summary>
        /// Echoes the command into the log, splits it into a first word and the rest, and looks
        /// each up by its first four letters in upper case. The verb result is the word's index in
        /// the word table, and the noun is the NounType whose value is its NOUN index. It returns
        /// false, costing no turn, when either word is unknown. Otherwise it spends a turn and
        /// returns false only when that turn was the last one.
        /// </summary>
        private bool input_command(string szCommand, out int verb, out NounType noun)
        {
            // Verb numbers are positions in this array, so adding or reordering entries changes
            // which case in do_command a word reaches. Several spellings share a case, such as L,
            // LOOK and EXAM.
            string[] word = {
		        "",
		        "N",	"S",	"E",	"W",	"U",	"D",	// 6
		        "GO",	"JUMP",	"L",	"LOOK",	"EXAM",	// 11
		        "I",	"INVE", "GET",	"TAKE",	".",	// 16
		        "PUT",	"DROP", "HELP", "QUIT", "READ", // 21
		        "SHOW", "OPEN", "TURN", "SPRA", "EXTI", // 26
		        "FIRE", "SHOO", "MIX",	"MAKE",	"CLIM", // 31
		        "DIG",	"SIT",	"RUB",	"FRIS",	"POUR", // 36
                "LOAD", "SAVE", // 38
            };
            // Must line up entry for entry with NounType.
            string[] NOUN = {
		        "",
		        "NORT",	"SOUT",	"EAST",	"WEST",	"UP",		// 5
		        "DOWN",	"WIND",	"FIRE",	"DOOR",	"BODY",		// 10
		        "ASHE", "PILE", "VENT",	"GUAR",	"LADD",		// 15
		        "VALV", "TEST",	"TUBE",	"LAB",	"LABO",		// 20
		        "BADG",	"CARD",	"NOTE",	"LEAF",	"META",		// 25
		        "EXTI", "KEY",	"BOMB",	"BEAK",	"WATE",		// 30
		        "SOLU",	"SEAT",	"ROD", // 33
                "GAME",	"INVE",	"GUN", "PIST",	// other synonyms: 37
            };

	        verb = 0;
	        noun = NounType.none;
	        verb_str = string.Empty;
	        noun_str = string.Empty;

            szActionDescription = szActionDescription + "  ------> What now? " + szCommand + "\n";

            // The first word runs to the first space. The noun is everything after the spaces that
            // follow, including any further words.
            int x = 0;
	        while( x < szCommand.Length && szCommand[x] != ' ' ) x++;
	        verb_str = szCommand.Substring(0, x);
	        // The rest of the line is taken as the noun only when the first word is shorter than
	        // 30 characters.
	        if( x < 30 )
            {
		        while( x < szCommand.Length && szCommand[x] == ' ' ) x++;
		        if( x < szCommand.Length )
			        noun_str = szCommand.Substring( x );
	        }

	        // Run through the curious list of words.
	        // yes, this could have been a dictionary
	        string check = verb_str;
	        // At most four letters are compared, so TAKE and TAKEN both match TAKE, while short
	        // entries such as N or LAB match only that exact word. An empty word matches nothing,
	        // because the search starts at 1.
	        if( check.Length > 4 ) check = check.Substring(0,4);
	        check = check.ToUpper();
	        // Linear search; x ends at word.Length when nothing matched.
	        for( x = 1; x < word.Length && check != word[x]; x++ );
	        if( x < word.Length ) verb = x;
	        else
	        {
		        szActionDescription = szActionDescription + "I don't know how to \"" + verb_str + "\" something.\n";
		        return false;
	        }
	        if( noun_str != string.Empty )
	        {
		        check = noun_str;
		        if( check.Length > 4 ) check = check.Substring(0,4);
		        check = check.ToUpper();
		        NounType it = NounType.none;
		        // Starts at the first real noun, so the empty entry at index 0 is never matched.
		        it++;
		        for( ; it < NounType.last && check != NOUN[(int)it]; it++ );
		        if( it < NounType.last ) noun = it;
		        else
		        {
			        szActionDescription = szActionDescription + "I don't know what \"" + noun_str + "\" is.\n";
			        return false;
		        }
	        }

	        // Reached only after both words were recognised. For example, going from 21 to 20
	        // prints the first countdown line; the command that takes it from 1 to 0 prints 0,
	        // explodes and is not carried out.
	        if( turnsRemaining > 0 )
	        {
		        turnsRemaining--;
		        if( turnsRemaining <= 20 )
                {
			        szActionDescription = szActionDescription + "Final countdown!  " + turnsRemaining + " seconds remain.\n";
			        if( turnsRemaining == 0 )
				        {
				        szActionDescription += "****** B L A M ! ******\n";
				        adventure_over();
				        return false;
				        }
		        }
	        }

	        return true;
        }

        /// <summary>
        /// Dispatches on the verb number from input_command. It then always rebuilds the room
        /// description, even when the command ended the adventure.
        /// </summary>
        private void do_command( int verb, NounType noun )
        {
	        switch( verb )
	        {
	        case 1:	case 2:	case 3:	case 4:	case 5:	case 6:
		        // Verbs 1 to 6 are N, S, E, W, U, D, so verb - 1 is the exit slot.
		        move_dir(verb - 1);			break;
	        case 7:	verb_go(noun);			break;	// GO
	        case 8:	verb_jump();			break;	// JUMP
	        case 9:	case 10: case 11:
		        verb_look(noun);			break;	// LOOK
	        case 12: case 13:
		        verb_inventory();			break;	// INVENTORY
	        case 14: case 15: case 16:
		        verb_take(noun);			break;	// TAKE
	        case 17: case 18:
		        verb_drop(noun);			break;	// PUT
	        case 19:
		        verb_help();				break;	// HELP
	        case 20:
				    // QUIT ends the adventure with the same explosion line as running out of time.
				    szActionDescription += "****** B L A M ! ******\n";
				    adventure_over();			break;	// QUIT
	        case 21:
		        verb_read(noun);			break;	// READ
	        case 22:
		        verb_show(noun);			break;	// SHOW
	        case 23:
		        verb_open(noun);			break;	// OPEN
	        case 24:
		        verb_turn(noun);			break;	// TURN
	        case 25:	case 26:
		        verb_spray(noun);			break;	// SPRAY
	        case 27:
		        verb_fire( noun );			break;	// FIRE
	        case 28:
		        verb_shoot( noun );			break;	// SHOOT
	        case 29: case 30:
		        verb_make();				break;	// MIX
	        case 31:
		        verb_go(noun);				break;	// CLIMB
	        case 32:
		        verb_dig(noun);				break;	// DIG
	        case 33:
		        verb_sit();					break;	// SIT
	        case 34:
		        verb_rub(noun);				break;	// RUB
	        case 35:
		        verb_frisk(noun);			break;	// FRISK
	        case 36:
		        verb_pour();				break;	// POUR
            case 37:
                        // When the load succeeds, the turn just spent is replaced by the count
                        // read from the file.
                        verb_load();           break;	// LOAD
            case 38:
                        verb_save();            break;   // SAVE
	        }
	        show_room();
        }

        /// <summary>
        /// Moves through the exit table. Object 10, the guard who starts in place 7, blocks only
        /// the south slot, and only when that exit exists.
        /// </summary>
        private void move_dir( int direc )
        {
	        if( p[cp].exit[direc] == 0 ) { szActionDescription += "There is no way to go that direction.\n"; return; }
    	    if( ob[10].room == cp && direc == 1 )
                { szActionDescription += "The guard says, \"Show identification please.\"\n"; return;  }
	        cp = p[cp].exit[direc];
	        szActionDescription += "Ok\n";
        }

        private void verb_what()
        {
	        szActionDescription = szActionDescription + verb_str + " what?\n";
        }

        /// <summary>
        /// Turns a noun into an object number, choosing among state objects by which one lies in
        /// the given room. Callers pass the current place when acting on the scene and 15 when
        /// acting on carried things. When no candidate is in that room, the last one is returned:
        /// WIND gives 2 when the closed window is elsewhere. Nouns with no object give 0, whose
        /// room is 0, so callers report that it isn't here or isn't carried.
        /// </summary>
        private int MapNounToObject(NounType noun, int room)
        {
	        switch( noun )
	        {
		        case NounType.WIND:
			        if( ob[1].room == room ) return 1;
			        return 2;
		        case NounType.FIRE:
			        if( ob[3].room == room ) return 3;
			        if( ob[6].room == room ) return 6;
			        // FIRE with no fireplace present names the fire extinguisher.
			        return 22;
		        case NounType.DOOR:
			        if( ob[4].room == room ) return 4;
			        return 12;
		        case NounType.BODY:
			        return 5;
		        case NounType.ASHE: case NounType.PILE:
			        return 7;
		        case NounType.VENT:
			        if( ob[8].room == room ) return 8;
			        return 9;
		        case NounType.GUAR:
			        if( ob[10].room == room ) return 10;
			        if( ob[32].room == room ) return 32;
			        return 11;
		        case NounType.LADD:
			        if( ob[13].room == room ) return 13;
			        return 17;
		        case NounType.VALV:
			        return 14;
		        case NounType.TEST: case NounType.TUBE:
			        return 15;
		        case NounType.LAB: case NounType.LABO:
			        return 16;
		        case NounType.BADG:
			        return 29;
		        case NounType.CARD:
			        return 18;
		        case NounType.NOTE:
			        return 19;
		        case NounType.LEAF:
			        return 20;
		        case NounType.META:
			        return 21;
		        case NounType.EXTI:
			        return 22;
		        case NounType.KEY:
			        return 23;
		        case NounType.BOMB:
			        return 24;
		        // The three beaker objects are one beaker in different states. BEAK finds
		        // whichever one is here, checking the solution first, then the water.
		        case NounType.BEAK:
			        if( ob[27].room == room ) return 27;
			        if( ob[26].room == room ) return 26;
			        return 25;
		        case NounType.WATE:
			        return 26;
		        case NounType.SOLU:
			        return 27;
		        case NounType.SEAT:
			        return 33;
		        case NounType.ROD:
			        return 30;
		        case NounType.GUN: case NounType.PIST:
			        if( ob[28].room == room ) return 28;
			        return 31;
                default:
                        break;
	        }
	        return 0;
        }
        /// <summary>
        /// Moves a visible, portable object into room 15. Direction and scenery nouns are turned
        /// away before the carry limit and the visibility check. GET UP moves the player from the
        /// seat, which has no exits, into the passenger car.
        /// </summary>
        private void verb_take(NounType noun)
        {
	        if( noun == NounType.none ) { verb_what(); return; }
	        if( noun == NounType.INVE ) { verb_inventory(); return; }
	        if( noun >= NounType.NORT && noun < NounType.UP )
			    { szActionDescription += "I don't get it.\n"; return; }
	        if( noun == NounType.UP )
	        {
		        // Only the exact word GET works here; TAKE UP gets the same refusal as the compass
		        // directions.
		        if( cp != 1 || verb_str.ToUpper() != "GET" )
			        { szActionDescription += "I don't get it.\n"; return; }
		        cp = 2;
		        return;
	        }
	        if( noun == NounType.DOWN )
			    { szActionDescription += "... and boogie!\n"; return; }
	        // Every noun up to LABO is fixed scenery, as are water, solution, seat and GAME. Water
	        // and solution are carried by taking the beaker instead.
	        if( noun <= NounType.LABO || noun == NounType.WATE || noun == NounType.SOLU
		        || noun == NounType.SEAT || noun == NounType.GAME )
				    { szActionDescription += "It's beyond your power to do that.\n"; return; }

            // More than 6 carried objects blocks taking, so with 6 held a take still succeeds and
            // 7 is the most the player can reach this way.
            int heldCount = 0;
	        for( int i = 1; i < ob.Length; i++ )
                    if( ob[i].room == 15 ) heldCount++;	// count how many I have
	        if( heldCount > 6 )
			    { szActionDescription += "You are currently holding too much. Try: TAKE INVENTORY\n"; return; }

	        // Resolved against the current place, so TAKE BEAK picks up whichever beaker state
	        // lies here.
	        int o = MapNounToObject( noun, cp );
	        if( ob[o].room != cp ) { szActionDescription += "You don't see it here.\n"; return; }
	        szActionDescription += "Ok\n";
	        ob[o].room = 15;

	        // Picking up the time bomb ends the game; by then it is already marked as carried.
	        if( o == 24 )
	        {
		        szActionDescription += "Hair trigger!\n";
		        szActionDescription += "****** B L A M ! ******\n";
		        adventure_over();
	        }
        }
        /// <summary>
        /// Lists every object in room 15 with the same 77-character wrapping as show_room. It then
        /// notes sooty hands once the ashes have been rubbed.
        /// </summary>
        private void verb_inventory()
        {
	        szActionDescription += "You are currently holding the following:\n";
	        bool foundOne = false;
            int lineLength = 0;

	        for( int i = 0; i < ob.Length; i++ )
	        {
		        if( ob[i].room == 15 )
		        {
			        foundOne = true;
			        if( ob[i].name.Length + lineLength > 77 )
			        {
				        szActionDescription += "\n";
				        lineLength = 0;
			        }
			        szActionDescription = szActionDescription + ob[i].name + ".  ";
			        lineLength = lineLength + ob[i].name.Length + 3;
		        }
	        }
	        if( !foundOne ) szActionDescription += "Nothing at all";
	        szActionDescription += "\n";
	        if( rubbedAshes )
		        szActionDescription += "(Your hands are rough and sooty.)\n";
        }
        /// <summary>
        /// Puts a carried object into the current place. The noun is resolved against room 15, so
        /// the state object chosen is the one the player holds.
        /// </summary>
        private void verb_drop(NounType noun)
        {
	        if( noun == NounType.none ) { verb_what(); return; }
	        // Unlike verb_take, UP is refused here along with the four compass nouns.
	        if( noun >= NounType.NORT && noun <= NounType.UP)
			    { szActionDescription += "I don't get it.\n"; return; }
	        if( noun == NounType.DOWN )
	        {
		        if( verb_str.ToUpper() == "PUT" ) szActionDescription += "You're ugly and your mother dresses you funny.\n";
		        else szActionDescription += "You flatten yourself against the ground, then get back up, embarrassed.\n";
		        return;
	        }
	        int o = MapNounToObject( noun, 15 );
	        if( ob[o].room != 15 ) { szActionDescription += "You aren't carrying it!\n"; return; }
	        szActionDescription += "Ok\n";
	        ob[o].room = cp;
        }
        /// <summary>
        /// Only fire, body, vent, valve, test tubes and rod have special text. Any other noun,
        /// including none, gets the default line.
        /// </summary>
        private void verb_look( NounType noun )
        {
	        switch( noun )
	        {
	        case NounType.FIRE:
		        // Looking at the fire reveals the pile of ashes once. The burning fire must be
		        // gone, the ashes still out of play and the extinguished fireplace here; later
		        // looks fall through to the default text.
		        if( ob[3].room != cp && ob[7].room == 0 )
		        {
			        if( ob[6].room != cp ) { szActionDescription += "You don't see it here.\n"; return; }
			        szActionDescription += "You found something.\n";
			        ob[7].room = cp;
			        return;
		        }
		        szActionDescription += "You see nothing special.\n";
		        break;
	        case NounType.BODY:
		        if( ob[5].room != cp ) { szActionDescription += "You don't see it here.\n"; return; }
		        szActionDescription += "There is a knife sticking in his back.\n";
		        break;
	        case NounType.VENT:
		        if( ob[9].room != cp )
		        {
			        if( ob[8].room != cp ) { szActionDescription += "You don't see it here.\n"; return; }
			        szActionDescription += "It's held in place by four screws.\n";
			        return;
		        }
		        szActionDescription += "You see nothing special.\n";
		        break;
	        case NounType.VALV:
		        if( ob[14].room != cp ) { szActionDescription += "You don't see it here.\n"; return; }
		        if( !turnedValve ) szActionDescription += "It's open slightly.\n";
		        else szActionDescription += "It's closed completely.\n";
		        break;
	        case NounType.TEST: case NounType.TUBE:
		        if( ob[15].room != cp )
			        { szActionDescription += "You don't see it here.\n"; return; }
		        szActionDescription += "They are labelled 1, 2, and 3.\nNumber 1 contains: water\n" +
		                               "Number 2 contains: a slippery substance\nNumber 3 contains: a volatile acid\n";
		        break;
	        case NounType.ROD:
		        // The rod can be examined while carried as well as when it lies here.
		        if( ob[30].room != cp && ob[30].room != 15 )
			        { szActionDescription += "You don't see it here.\n"; return; }
                        szActionDescription += "It's spring-loaded.  Weird ladder!\n";
		        break;
	        default:
		        szActionDescription += "You see nothing special.\n";
		        break;
	        }
        }

        /// <summary>
        /// Handles the window, the two doors and the vent. Opening a door rewrites an exit in the
        /// place table, and SaveGame stores exactly those two exit slots.
        /// </summary>
        private void verb_open(NounType noun)
        {
	        if( noun == NounType.none ) { verb_what(); return; }
	        if( noun == NounType.WIND )
	        {
		        if( ob[2].room == cp ) { szActionDescription += "You've already done that.\n"; return; }
		        if( ob[1].room != cp ) { szActionDescription += "You don't see it here.\n"; return; }
		        szActionDescription += "Ok\n";
		        ob[1].room = 0;
		        ob[2].room = cp;
		        return;
	        }
	        if( noun == NounType.DOOR )
	        {
		        // The tanker car door opens with the security key alone, without a prompt, and
		        // gives the current place a south exit into place 9.
		        if( ob[12].room == cp )
		        {
			        if( ob[23].room != 15 )
                            { szActionDescription += "It's locked.\n"; return; }
			        szActionDescription += "Sliding door!\n";
			        ob[12].room = 0;
			        p[cp].exit[1] = 9;
				    return;
		        }
		        if( ob[4].room != cp ) { szActionDescription += "You don't see it here.\n"; return; }
		        WithWhatPrompt prompt = new WithWhatPrompt();
		        prompt.ShowDialog();
		        // The reply must be CARD or begin with CRED. The length test comes first, so
		        // Substring(0,4) never runs on a shorter reply. The reply is checked before
		        // possession, so a wrong word gets Sorry even when the card is carried.
		        if( prompt.Response.Length < 4 || ( prompt.Response.ToUpper() != "CARD" && prompt.Response.ToUpper().Substring(0,4) != "CRED" ) )
                    { szActionDescription += "Sorry.\n"; return; }
		        if( ob[18].room != 15 ) { szActionDescription += "You aren't carrying it!\n"; return; }
		        szActionDescription += "Sliding door!  It worked!\n";
		        ob[4].room = 0;
		        // Opens north from the current place into the engine room, place 5.
		        p[cp].exit[0] = 5;
		        return;
	        }
	        if( noun == NounType.VENT )
	        {
		        if( ob[9].room == cp ) { szActionDescription += "It's already open.\n"; return; }
		        if( ob[8].room != cp ) { szActionDescription += "You don't see it here.\n"; return; }
		        WithWhatPrompt prompt = new WithWhatPrompt();
		        prompt.ShowDialog();
		        // Any reply starting with META, such as METAL, is accepted; after that the metal
		        // must be carried.
		        if( prompt.Response.Length < 4 || prompt.Response.ToUpper().Substring(0,4) != "META" )
                    { szActionDescription += "Sorry.\n"; return; }
		        if( ob[21].room != 15 ) { szActionDescription += "You aren't carrying it!\n"; return; }
		        szActionDescription += "Ok\n";
		        ob[8].room = 0;
		        ob[9].room = cp;
		        return;
	        }
	        szActionDescription += "It can't be opened.\n";
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this test catches any noun other than ashes or
        /// pile, and also any dig once the metal is in play; both get the same reply. Otherwise the
        /// ashes must be here, and the flat metal appears in this place.
        /// </summary>
        private void verb_dig(NounType noun)
        {
	        if( noun != NounType.ASHE && noun != NounType.PILE || ob[21].room != 0 ) 
				        { szActionDescription += "You found nothing special.\n"; return; }
	        if( ob[7].room != cp ) { szActionDescription += "You don't see it here.\n"; return; }
	        szActionDescription += "You found something.\n";
	        ob[21].room = cp;
        }
        /// <summary>
        /// Each TURN VALVE flips the flag, so turning it twice leaves the valve open again.
        /// </summary>
        private void verb_turn(NounType noun)
        {
	        if( noun == NounType.none ) { verb_what(); return; }
	        if( noun != NounType.VALV ) { szActionDescription += "It's beyond your power to do that.\n"; return; }
	        if( ob[14].room != cp ) { szActionDescription += "You don't see it here.\n"; return; }
	        szActionDescription += "Ok\n";
	        turnedValve = !turnedValve;
        }
        /// <summary>
        /// Needs the extinguisher carried and the burning fireplace here. The extinguished
        /// fireplace then replaces it, which lets LOOK FIRE find the ashes and makes GO FIRE
        /// survivable.
        /// </summary>
        private void verb_spray(NounType noun)
        {
	        if( noun == NounType.none ) { verb_what(); return; }
	        if( noun != NounType.FIRE ) { szActionDescription += "It's beyond your power to do that.\n"; return; }
	        if( ob[22].room != 15 ) { szActionDescription = szActionDescription + "You have nothing to " + verb_str + " with.\n"; return; }
	        if( ob[6].room == cp ) { szActionDescription += "You've already done that.\n"; return; }
	        if( ob[3].room != cp ) { szActionDescription += "You don't see it here.\n"; return; }
	        szActionDescription += "Ok\nIt's a good thing this is an electric train!\n";
	        ob[6].room = cp;
	        ob[3].room = 0;
        }
        /// <summary>
        /// Pours whichever filled beaker is carried or here, checking water first. The empty beaker
        /// is left in the same place and the filled one leaves play. Water on the bomb ends the
        /// game. The solution on the bomb also ends it, as a win when the valve was turned and a
        /// loss otherwise; away from the bomb the solution branch adds no message.
        /// </summary>
        private void verb_pour()
        {
	        if( ob[26].room == 15 || ob[26].room == cp )
	        {
                        szActionDescription += "Ok\n";
		        ob[25].room = ob[26].room;
		        ob[26].room = 0;
		        if( ob[24].room == cp )
		        {
			        szActionDescription += "The water made the bomb short-circuit!\n";
			        szActionDescription += "****** B L A M ! ******\n";
			        adventure_over();
                    return;
		        }
	        }
	        else if( ob[27].room != 15 && ob[27].room != cp )
			        { szActionDescription += "You have nothing to pour.\n"; return; }
	        else
	        {
		        ob[25].room = ob[27].room;
		        ob[27].room = 0;
		        if( ob[24].room == cp )
		        {
			        szActionDescription += "The solution was nitroglycerin!  It caused the bomb to fly apart,\n" +
			                               "sending flaming bits of it off in all directions.\n";
			        if( !turnedValve )
			        {
				        szActionDescription += "Unfortunately, one of these flaming bits got into the tank!\n";
				        szActionDescription += "****** B L A M ! ******\n";
				        adventure_over();
			        }
			        else
			        {
				        szActionDescription += "Congratulations!  You've destroyed the bomb and saved the train!!\n";
				        adventure_over();
			        }
		        }
	        }
        }
        /// <summary>
        /// FIRE never shoots; with GUN or PIST it only points the player to SHOOT.
        /// </summary>
        private void verb_fire(NounType noun)
        {
	        if( noun == NounType.none ) { verb_what(); return; }
	        if( noun != NounType.GUN && noun != NounType.PIST ) 
		        { szActionDescription += "It's beyond your power to do that.\n"; return; }
	        szActionDescription += "Try: Shoot something.\n";
        }
        /// <summary>
        /// The one shot is spent on any target: the loaded pistol leaves play and the empty one
        /// goes into room 15 before the target is checked. Shooting object 10, the guard from place
        /// 7, loses the game. Object 11 is replaced by the dead impostor, whom FRISK can search.
        /// </summary>
        private void verb_shoot(NounType noun)
        {
	        if( noun == NounType.none ) { verb_what(); return; }
	        if( ob[28].room != 15 ) { szActionDescription += "You have nothing to shoot with!\n"; return; }
	        szActionDescription += "BANG!\n";
	        ob[28].room = 0;
	        ob[31].room = 15;
	        if( noun != NounType.GUAR ) { szActionDescription += "No effect.\n"; return; }
	        if( ob[10].room == cp )
	        {
		        szActionDescription += "You've hit one of your own men!  You lose your FBI membership!\n";
		        adventure_over();
		        return;
	        }
	        if( ob[11].room != cp ) { szActionDescription += "Missed...\n"; return; }
	        szActionDescription += "Got him!\n";
	        ob[11].room = 0;
	        ob[32].room = cp;
        }
        /// <summary>
        /// Shared by GO and CLIMB. Directions go through move_dir with their exit slot. The other
        /// cases set the current place directly, bypassing the exit table and the guard check.
        /// </summary>
        private void verb_go(NounType noun)
        {
	        switch( noun )
	        {
	        case NounType.none:
		        verb_what();
		        break;
	        case NounType.NORT: case NounType.SOUT: case NounType.EAST: case NounType.WEST: case NounType.UP: case NounType.DOWN:
		        move_dir((int)noun - 1);
		        break;
	        case NounType.WIND:
		        if( ob[1].room == cp ) szActionDescription += "Sorry.  It's closed.\n";
		        else if( ob[2].room != cp ) szActionDescription += "You don't see it here.\n";
		        else cp = 3;
		        break;
	        case NounType.FIRE:
		        if( ob[6].room == cp ) szActionDescription += "Sorry.  You're too small.\n";
		        else if( ob[3].room != cp ) szActionDescription += "You don't see it here.\n";
		        else
		        {
			        szActionDescription += "AAAAAAH!  You're burnt to a crisp!\n";
			        adventure_over();
		        }
		        break;
	        case NounType.DOOR:
		        if( ob[4].room != cp && ob[12].room != cp ) szActionDescription += "You don't see it here.\n";
		        else szActionDescription += "Sorry.  It's locked.\n";
		        break;
	        case NounType.VENT:
		        if( ob[8].room == cp ) szActionDescription += "Sorry.  It's closed.\n";
		        else if( ob[9].room != cp ) szActionDescription += "You don't see it here.\n";
		        else cp = 7;
		        break;
	        case NounType.LADD:
		        // The sound ladder leads up to place 13. The corroded one breaks and leaves the
		        // rod that JUMP needs.
		        if( ob[13].room == cp ) cp = 13;
		        else if( ob[17].room != cp ) szActionDescription += "You don't see it here.\n";
		        else
		        {
			        szActionDescription += "Sorry.  The corrosion couldn't hold your weight.\n";
			        ob[17].room = 0;
			        ob[30].room = cp;
		        }
		        break;
	        case NounType.LAB: case NounType.LABO:
		        if( cp == 12 ) szActionDescription += "You're already there.\n";
		        else if( ob[16].room != cp ) szActionDescription += "You don't see it here.\n";
		        else szActionDescription += "Sorry.  Too high up.  But the ladder extends from it!\n";
		        break;
	        case NounType.SEAT:
		        if( ob[33].room != cp ) szActionDescription += "You don't see it here.\n";
		        else cp = 1;
		        break;
	        default:
		        // noun_str is the player's own text, so the reply echoes what was typed.
		        szActionDescription = szActionDescription + "You can't go to a " + noun_str + ".\n";
		        break;
	        }
        }

        /// <summary>
        /// Only BODY and GUAR can be searched, and they share one path. With GUAR, a live guard
        /// here refuses. With BODY and the dead body here, the note, leaflet and credit card appear
        /// once, judged by whether the note is still out of play. Otherwise either noun looks for
        /// the dead impostor, who yields the security key once.
        /// </summary>
        private void verb_frisk(NounType noun)
        {
	        if( noun == NounType.none ) { szActionDescription += "Frisk whom?\n"; return; }
	        switch( noun )
            {
                case NounType.BODY:
                case NounType.GUAR:
    
                    if (noun == NounType.GUAR)
                    {
                        if (ob[10].room == cp || ob[11].room == cp)
                        { szActionDescription += "The guard tells you to keep your hands to yourself.\n"; return; }
                    }
                    if (noun == NounType.BODY)
                    {
                        if (ob[5].room == cp)
                        {
                            if (ob[19].room != 0) szActionDescription += "You found nothing special.\n";
                            else
                            {
                                szActionDescription += "You found something.\n";
                                ob[19].room = cp; ob[20].room = cp; ob[18].room = cp;
                            }
                            return;
                        }
                    }
                    if (ob[32].room != cp) szActionDescription += "You don't see it here.\n";
                    else if (ob[23].room != 0) szActionDescription += "You found nothing special.\n";
                    else
                    {
                        szActionDescription += "You found something.\n";
                        ob[23].room = cp;
                    }
                    break;
                default:
                    szActionDescription = szActionDescription + "You can't frisk a " + noun_str + ".\n";
                    break;
	        }
        }
        /// <summary>
        /// Showing the badge to object 10 removes him, which clears the south block in move_dir.
        /// Showing it to object 11 ends the game.
        /// </summary>
        private void verb_show(NounType noun)
        {
	        if( noun == NounType.none ) { verb_what(); return; }
	        if( noun != NounType.BADG ) szActionDescription += "Nothing happens.\n";
	        else if( ob[29].room != 15 ) szActionDescription += "You aren't carrying it!\n";
	        else if( ob[10].room == cp )
	        {
		        szActionDescription += "He says, \"Pass,\" then leaves.\nIn the distance you hear a thud, followed by frantic scurrying.\n";
		        ob[10].room = 0;
	        }
	        else if( ob[11].room != cp ) szActionDescription += "Nothing happens.\n";
	        else
	        {
		        szActionDescription += "Something went wrong ... he took out a gun and shot you!\nYou're dead!\n";
		        adventure_over();
	        }
        }

        /// <summary>
        /// Returns to the seat without a message.
        /// </summary>
        private void verb_sit()
        {
	        if( ob[33].room != cp) { szActionDescription += "There's nothing here to sit on.\n"; return; }
	        cp = 1;
            return;
        }

        /// <summary>
        /// Needs the test tubes here and the empty beaker here or carried. Tube 1 alone makes
        /// water; tubes 2 and 3 without 1 make the unstable solution. The new beaker takes the
        /// empty one's place, carried or on the floor, and the empty one leaves play.
        /// </summary>
        private void verb_make()
        {
	        if( ob[15].room != cp ) { szActionDescription = szActionDescription + "There is nothing here to " + verb_str + ".\n"; return; }
	        if( ob[25].room != cp && ob[25].room != 15 ) { szActionDescription += "You have nothing to mix them in!\n"; return; }
            TestTubeMixingDialog testMix = new TestTubeMixingDialog();
            
            testMix.ShowDialog();
            if (testMix.Number1Checked && !testMix.Number2Checked && !testMix.Number3Checked)
            {
		        szActionDescription += "Ok\n";
		        ob[26].room = ob[25].room;
		        ob[25].room = 0;
                return;
	        }
	        if( !testMix.Number1Checked && testMix.Number2Checked && testMix.Number3Checked)
	        {
		        szActionDescription += "Ok\n";
		        ob[27].room = ob[25].room;
		        ob[25].room = 0;
		        return;
	        }
	        szActionDescription += "That is a bad combination.  It wouldn't do anything.\n";
        }
        /// <summary>
        /// Prints Ok before deciding, so a jump anywhere else changes nothing. From the lab it
        /// always drops to the caboose; from the caboose it reaches the lab only when the rod is
        /// carried.
        /// </summary>
        private void verb_jump()
        {
	        szActionDescription += "Ok\n";
	        if( cp == 12 ) { cp = 11; return; }
	        if( cp == 11 && ob[30].room == 15 )
	        {
		        szActionDescription += "The rod helped!\n";
		        cp = 12;
	        }
        }

        private void verb_help()
        {
	        szActionDescription += "I can't help you!  This is supposed to be a hard adventure!\n";
        }
        /// <summary>
        /// Rubbing the ashes sets the flag that lets the player survive place 3.
        /// </summary>
        private void verb_rub(NounType noun)
        {
	        if( noun == NounType.none ) { verb_what(); return; }
	        if( noun != NounType.ASHE && noun != NounType.PILE ) { szActionDescription += "It's beyond your power to do that.\n"; return; }
	        if( ob[7].room != cp ) { szActionDescription += "You don't see it here.\n"; return; }
	        szActionDescription += "Ok.  You got your hands dirty.\n";
	        rubbedAshes = true;
        }

        /// <summary>
        /// Writes one value per line: every object's room in index order, the north exit of place 2
        /// and the south exit of place 8, the current place, the two flags and the turns left.
        /// verb_load reads the same order, so both must change together. Nothing is saved once the
        /// adventure has ended.
        /// </summary>
        internal void SaveGame()
        {
            if (textBox1.Visibility != Visibility.Visible)
                return;
        
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.DefaultExt = ".sav"; // Default file extension
            dlg.Filter = "Save files (.sav)|*.sav"; // Filter files by extension 
            
            bool? result = dlg.ShowDialog();
            if (result != true)
                return;

	        string szFileName = dlg.FileName;
	        StreamWriter stream;
            try
            {
                // A file that can't be created is reported in the log, and nothing is written.
                stream = new StreamWriter(szFileName);
            }
            catch(Exception ex)
            {
                szActionDescription = szActionDescription + "Error creating file \"" + szFileName + "\":\n" + ex.Message + "\n";
                return;
            }
	        for( int i = 0; i < ob.Length; i++ )
                stream.WriteLine(ob[i].room);
	        stream.WriteLine(p[2].exit[0]);
	        stream.WriteLine(p[8].exit[1]);
            stream.WriteLine(cp);
            stream.WriteLine(turnedValve);
            stream.WriteLine(rubbedAshes);
            stream.WriteLine(turnsRemaining);
	        stream.Flush();
	        stream.Close();
        }

        /// <summary>
        /// Gives back the turn that input_command just took, so a SAVE command costs no time and
        /// the file holds the count from before it.
        /// </summary>
        private void verb_save()
        {
            if( turnsRemaining > 0 )
		        turnsRemaining++;
	        SaveGame();
        }

        /// <summary>
        /// Menu entry point. A successful load after the adventure ended shows the input box again
        /// and re-enables saving. The room is described again and repainted in every case,
        /// including a cancelled or failed load.
        /// </summary>
        internal void LoadGame()
        {
            if (verb_load() && textBox1.Visibility != Visibility.Visible)
            {
                textBox1.Visibility = Visibility.Visible;
                textBox1.Focus();
                if (owner != null )
                    owner.EnableSaveGameMenuItem(true);
            }
            show_room();
            InvalidateVisual();
        }

        /// <summary>
        /// Reads the SaveGame format back line by line. It returns false when the dialog is
        /// cancelled or the file can't be opened or parsed.
        /// </summary>
        private bool verb_load()
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.DefaultExt = ".sav"; // Default file extension
            dlg.Filter = "Save files (.sav)|*.sav"; // Filter files by extension 

            bool? result = dlg.ShowDialog();
            if (result != true)
                return false;

	        string szFileName = dlg.FileName;
            StreamReader stream;

	        try
            {
                stream = new StreamReader( szFileName );
            }
	        catch(Exception ex)
            {
                szActionDescription = szActionDescription + "Could not open \"" + szFileName + "\":\n" + ex.Message + "\n";
                return false;
	        }
	        string szLine;
	        try
            {
                // Values are assigned as they are parsed, so a bad or missing line leaves the
                // earlier ones loaded; the catch then ends the adventure.
                for (int i = 0; i < ob.Length; i++)
                {
                    szLine = stream.ReadLine();
                    ob[i].room = Int32.Parse(szLine);
                }
                szLine = stream.ReadLine();
                p[2].exit[0] = Int32.Parse(szLine);
                szLine = stream.ReadLine();
                p[8].exit[1] = Int32.Parse(szLine);
                szLine = stream.ReadLine();
                cp = Int32.Parse(szLine);
                szLine = stream.ReadLine();
                turnedValve = Boolean.Parse(szLine);
                szLine = stream.ReadLine();
                rubbedAshes = Boolean.Parse(szLine);
                szLine = stream.ReadLine();
                turnsRemaining = Int32.Parse(szLine);
                stream.Close();
            }
	        catch(Exception ex)
            {
		        stream.Close();
		        szActionDescription = szActionDescription + "Error reading \"" + szFileName + "\":\n" + ex.Message + "\n";
		        adventure_over();
		        return false;
	        }
	        return true;
        }

        /// <summary>
        /// Note and leaflet can be read while carried or lying here; any other noun gets the
        /// nothing-to-read reply.
        /// </summary>
        private void verb_read(NounType noun)
        {
	        if( noun == NounType.none ) { verb_what(); return; }
	        if( noun == NounType.LEAF)
	        {
		        if( ob[20].room != 15 && ob[20].room != cp )
			        { szActionDescription += "You don't see it here.\n"; return; }
		        szActionDescription += "It says:\n\"Get 'The Vial of Doom' adventure for your TRS-80!\"\n";
		        return;
	        }
	        if( noun != NounType.NOTE ) { szActionDescription += "There is nothing on it to read.\n"; return; }
	        if( ob[19].room != 15 && ob[19].room != cp ) { szActionDescription += "You don't see it here.\n"; return; }
	        szActionDescription += "It says:\n\"FBI agent's log.  I have discovered a time bomb planted on the train's tanker\n" +
	                               "car, but haven't been able to defuse it.  I fear the saboteur might have noticed\n" +
	                               "me.  If you're reading this page after I've been captured or killed, it's vital\n" +
	                               "that you get to the ---\"\n";
        }

        /// <summary>
        /// Ends play by hiding the input box, which also stops the drawn prompt, and disables
        /// saving through the owner window. Game state is left as it is.
        /// </summary>
        private void adventure_over()
        {
            textBox1.Visibility = Visibility.Hidden;
            if (owner != null) owner.EnableSaveGameMenuItem(false);
	        szActionDescription += "\n\nThe adventure has ended.\n\n";
        }

        #endregion MainUserControl
    }
}
