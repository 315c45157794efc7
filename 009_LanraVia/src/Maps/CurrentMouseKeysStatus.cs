/*
 * Holds one snapshot of mouse position, buttons, wheel and key state, with movement derived from
 * the current and the previously stored position. Callers set x and y, read Dx, Dy or Delta, then
 * call PutPrev so the next reading measures from the new spot.
 */
using System;

namespace LanraVia.Maps
{
    public class CurrentMouseKeysStatus
    {
        public int counter;
        public int x;
        public int y;
        public int deltax;
        public int deltay;
        public int x_prev;
        public int y_prev;
        public double wheelclicks;
        public eMouseStatus state;
        public eMouseStatus dragdirection;
        public bool button1; 
        public bool button2;
        public bool[] keys;
        public bool keypressed;

        public override string ToString()
        {
            return string.Format("{0} {1} {2} {3} ", state, x, y, Delta);
        }
        public CurrentMouseKeysStatus()
        {
            Reset();
        }
        public void Reset()
        {
            x = y = 0;
            x_prev = y_prev = 0;
            wheelclicks = 0.0;
            state = eMouseStatus.None;
            dragdirection = eMouseStatus.None;
            button1 = button2 = false;
            // A new 255-entry array, so valid key indices are 0 to 254. Key(int) with anything
            // outside that range throws. Entries 0, 1 and 2 also serve as the Alt, Control and
            // Shift flags.
            keys = new bool[255];
            keypressed = false;
        }
        public bool Key(char key)
        {
            // The char's code is used as the index, so 'A' reads keys[65].
            return Key(Convert.ToInt32(key));
           }
        public bool Key(int key)
        {
            return keys[key];
        }
        public bool KeyAlt
        {
            get{return keys[0];}
        }
        public bool KeyControl
        {
            get{return keys[1];}
        }
        public bool KeyShift
        {
            get{return keys[2];}
        }
        public int Dx
        {
            get { return x - x_prev; }
        }
        public int Dy
        {
            get { return y - y_prev; }
        }
        public int AbsDx
        {
            get{ return Math.Abs(Dx); }
        }
        public int AbsDy
        {
            get { return Math.Abs(Dy); }
        }
        public int Delta
        {
            // Manhattan distance since PutPrev: x 10 from 4 and y 3 from 7 give 6 + 4 = 10.
            get { return Math.Abs(Dx) + Math.Abs(Dy); }
        }
        public void PutPrev()
        {
            x_prev = x;
            y_prev = y;
        }
        public CurrentMouseKeysStatus Clone()
        {
            // Shallow copy: the clone shares the same keys array with this instance.
            return (CurrentMouseKeysStatus)MemberwiseClone();
        }
    }
}
