/*
 * Implements an on-screen touch keyboard that edits a text string and raises TextChanged whenever
 * a key press or the Text setter changes it. The Type setter chooses one of three grids.
 * createKeyboardBmp renders that grid into a cached bitmap, which OnPaint draws and then discards,
 * so each paint renders it again. OnMouseDown maps a press to a grid cell and applies that cell's
 * character, and the '#' and '@' keys swap between the letter and symbol grids. EnabledKeys limits
 * which characters are accepted and draws the rest as disabled.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Text;
using System.Windows.Forms;

namespace Zennetia.UI
{
    public class Keyboard : ControlBase
    {
        /// <summary>
        /// The grid in use, one of the three arrays below; row and column counts are read from row
        /// 0, so every row must have the same length.
        /// </summary>
        private char[][] keys;
        /// <summary>
        /// Cached rendering of the current grid; null means it is rebuilt at the next paint.
        /// </summary>
        private Bitmap keyboardBmp;
        private EventHandler textChanged;
        /// <summary>
        /// Starts empty rather than null so the backspace Substring and the appends in OnMouseDown
        /// always have a string to work on.
        /// </summary>
        private string text = "";
        /// <summary>
        /// Symbol grid reached with '#'; '@' at [2][9] returns to the letters, ' ' cells are blank
        /// and inactive, and '_' types a space.
        /// </summary>
        private char[][] alphaNumericKeys = new[]
                                                {
                                                    new[] { '1', '2', '3', '4', '5', '6', '7', '8', '9', '0' },
                                                    new[] { '!', '"', '$', '%', '&', '(', ')', '+', '_', '<' },
                                                    new[] { ',', '.', '?', ':', ';', '-', ' ', '_', ' ', '@' }
                                                };
        /// <summary>
        /// Letter grid; '&lt;' is backspace, '_' types a space and '#' at [2][9] opens the symbol
        /// grid, but the Alpha type replaces it with a blank.
        /// </summary>
        private char[][] alphaKeys = new[]
                                         {
                                             new[] { 'Q', 'W', 'E', 'R', 'T', 'Y', 'U', 'I', 'O', 'P' },
                                             new[] { 'A', 'S', 'D', 'F', 'G', 'H', 'J', 'K', 'L', '<' },
                                             new[] { 'Z', 'X', 'C', 'V', 'B', 'N', 'M', '_', ' ', '#' }
                                         };
        /// <summary>
        /// Four rows of three, used only for the Numeric type; it has no layout switch key.
        /// </summary>
        private char[][] numericKeys = new[]
                                           {
                                               new[] { '1', '2', '3' },
                                               new[] { '4', '5', '6' },
                                               new[] { '7', '8', '9' },
                                               new[] { '0', ' ', '<' }
                                           };

        /// <summary>
        /// Row-major index of the key under the last mouse down, or -1 once the button is released.
        /// </summary>
        private int pressedKey = -1;
        /// <summary>
        /// Writing this field directly skips the grid selection done by the Type setter.
        /// </summary>
        internal KeyboardType keyboardType = KeyboardType.AlphaNumeric;
        /// <summary>
        /// Empty means every key is enabled; otherwise only the listed characters are accepted,
        /// with '&lt;' always active.
        /// </summary>
        private string enabledKeys = "";

        public Keyboard()
        {
            // Matches the default AlphaNumeric type, which also starts on the letter grid.
            keys = alphaKeys;
        }

        /// <summary>
        /// Gets or sets a text associated with this control.
        /// </summary>
        public override string Text
        {
            get { return text; }
            set
            {
                //numeric keys
                if (Type == KeyboardType.Numeric)
                {
                    // In Numeric mode the value is rebuilt character by character: nine letters
                    // map to digits, digits pass through, and any other character rejects the
                    // whole value. For example "WE5" becomes "125", while "W!" returns without
                    // changing text or raising TextChanged.
                    StringBuilder sb = new StringBuilder(value.Length);

                    for (int x = 0; x < value.Length; x++)
                    {
                        char c = value[x];

                        switch (c)
                        {
                            case 'W':
                                c = '1';
                                break;
                            case 'E':
                                c = '2';
                                break;
                            case 'R':
                                c = '3';
                                break;
                            case 'S':
                                c = '4';
                                break;
                            case 'D':
                                c = '5';
                                break;
                            case 'F':
                                c = '6';
                                break;
                            case 'Z':
                                c = '7';
                                break;
                            case 'X':
                                c = '8';
                                break;
                            case 'C':
                                c = '9';
                                break;
                            default:
                                if (value[x] < '0' || value[x] > '9')
                                {
                                    return;
                                }

                                break;
                        }

                        sb.Append(c);
                    }

                    text = sb.ToString();
                }
                else
                {
                    // Other types store the value unchanged.
                    text = value;
                }

                if (textChanged != null)
                {
                    textChanged(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Gets or sets the layout of the keyboard.
        /// </summary>
        public KeyboardType Type
        {
            get { return keyboardType; }
            set
            {
                switch (value)
                {
                    case KeyboardType.Alpha:
                        // A blank cell is neither drawn nor handled on press, so Alpha mode has no
                        // way to reach the symbol grid.
                        alphaKeys[2][9] = ' ';
                        keys = alphaKeys;
                        break;
                    case KeyboardType.Numeric:
                        keys = numericKeys;
                        break;
                    case KeyboardType.AlphaNumeric:
                        // Restores both switch keys, which Alpha mode may have blanked.
                        alphaKeys[2][9] = '#';
                        alphaNumericKeys[2][9] = '@';
                        keys = alphaKeys;
                        break;
                }

                // Forces createKeyboardBmp to render the new grid at the next paint.
                keyboardBmp = null;
                keyboardType = value;
            }
        }

        /// <summary>
        /// Gets or sets a string that contains all the letters that are enabled, in the same sequence
        /// as they appear on the virtual keyboard.
        /// </summary>
        /// <example>
        /// control.EnabledKeys = "PeepOFin";
        /// </example>
        public string EnabledKeys
        {
            get { return enabledKeys; }
            set
            {
                enabledKeys = value;
                // Disabled keys are drawn differently, so the control must repaint.
                Invalidate();
            }
        }

        /// <summary>
        /// Gets the number of characters visible vertically.
        /// </summary>
        private int verticalCharCount
        {
            get { return keys.Length; }
        }

        /// <summary>
        /// Gets the number of characters visible horizontally.
        /// </summary>
        private int horizontalCharCount
        {
            get { return keys[0].Length; }
        }

        /// <summary>
        /// Creates the keyboard as an image if it does not exist yet.
        /// </summary>
        private void createKeyboardBmp()
        {
            // Returns at once while a cached image exists, so only the first call after
            // invalidation does the drawing.
            if (keyboardBmp != null)
            {
                return;
            }

            keyboardBmp = new Bitmap(Width, Height);

            //Get the bitmap data so we can simply copy it below
            BitmapData keyboardData = keyboardBmp.LockBits(new Rectangle(0, 0, keyboardBmp.Width, keyboardBmp.Height),
                                                           ImageLockMode.WriteOnly, PixelFormat.Format32bppRgb);
            // Wraps the locked pixel memory of keyboardBmp in a second bitmap through Scan0 and
            // Stride, so the Graphics below writes straight into keyboardBmp; UnlockBits at the
            // end commits those pixels.
            using (
                Bitmap bitmap = new Bitmap(keyboardBmp.Width, keyboardBmp.Height, keyboardData.Stride,
                                           PixelFormat.Format32bppRgb, keyboardData.Scan0))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.SmoothingMode = SmoothingMode.HighQuality;
                    //Fill the keyboard with a black area for the backcolor
                    graphics.FillRectangle(Brushes.Black, new Rectangle(0, 0, Width, Height));

                    Font font = Font;

                    //Create a smaller font for the symbol key
                    using (Font symbolFont = new Font(font.FontFamily, font.Size/2, font.Unit))
                    {
                        //Calculate space for each key
                        int horizontalSpacing = Width/horizontalCharCount;
                        // Integer division: a 305 pixel wide control with ten columns gives 30
                        // pixel keys, and the five leftover pixels on the right stay black.
                        int verticalSpacing = Height/verticalCharCount;

                        StringFormat format = new StringFormat();
                        format.Alignment = StringAlignment.Center;
                        format.LineAlignment = StringAlignment.Center;

                        //Draw each key
                        for (int y = 0; y < verticalCharCount; y++)
                        {
                            // Each row gets its own gradient running vertically over just that
                            // row's height, from white at the top to black at the bottom.
                            Brush brush = new LinearGradientBrush(new Point(0, y*verticalSpacing),
                                                                    new Point(0, (y + 1)*verticalSpacing), Color.White,
                                                                    Color.Black);

                            Brush disabledKeyBrush = new LinearGradientBrush(new Point(0, y * verticalSpacing),
                                                                    new Point(0, (y + 1) * verticalSpacing), Color.Black,
                                                                    Color.DarkGray);

                            for (int x = 0; x < horizontalCharCount; x++)
                            {
                                char c = keys[y][x];

                                //Check to make sure we should draw the key
                                if (c != ' ')
                                {
                                    bool disabled = false;

                                    //Check to see if its a disabled key
                                    if (c != '<' && !String.IsNullOrEmpty(enabledKeys) && enabledKeys.IndexOf(c) == -1)
                                    {
                                        disabled = true;
                                    }

                                    //Draw background for key
                                    RectangleF destRect = new RectangleF(x * horizontalSpacing + 1, y * verticalSpacing + 1, horizontalSpacing - 2, verticalSpacing - 2);

                                    if (disabled)
                                    {
                                        graphics.FillEllipse(disabledKeyBrush, destRect);
                                    }
                                    else
                                    {
                                        graphics.FillEllipse(brush, destRect);
                                    }

                                    // The label rectangle is not offset by the inset, so text is
                                    // centred on the key cell minus two pixels.
                                    destRect = new RectangleF(x * horizontalSpacing, y * verticalSpacing, horizontalSpacing - 2, verticalSpacing - 2);
                                    Brush textBrush = disabled ? Brushes.Black : Brushes.White;

                                    //Draw symbol keys different, they are characters we don't use on the in-car system
                                    if (keys[y][x] == '#')
                                    {
                                        graphics.DrawString("123", symbolFont, textBrush, destRect, format);
                                    }
                                    else if (keys[y][x] == '@')
                                    {
                                        graphics.DrawString("abc", symbolFont, textBrush, destRect, format);
                                    }
                                    else
                                    {
                                        graphics.DrawString(keys[y][x].ToString(), font, textBrush,
                                                            destRect, format);
                                    }
                                }
                            }
                        }

                        format.Dispose();
                    }
                }
            }
            // Unlocking only after the wrapper bitmap and graphics are disposed writes the
            // finished drawing back into keyboardBmp.
            keyboardBmp.UnlockBits(keyboardData);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            createKeyboardBmp();
            e.Graphics.DrawImage(keyboardBmp, 0, 0);
            // Discarding the image right after drawing means the next paint renders the grid
            // again.
            invalidateKeyboardImage();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            //Don't need to draw the back of the keyboard as we are setting all the pixels in the form
        }

        public event EventHandler TextChanged
        {
            add { textChanged += value; }
            remove { textChanged -= value; }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            int horizontalSpacing = Width/horizontalCharCount;
            int verticalSpacing = Height/verticalCharCount;

            // A press in the leftover strip to the right of the last column gives a column past
            // the end and is ignored.
            int column = e.X/horizontalSpacing;

            if (column >= horizontalCharCount)
            {
                return;
            }

            // Row-major index; with 30 by 40 pixel keys on ten columns, a press at (95, 50) gives
            // column 3 and row 1, so index 13, which is keys[1][3].
            pressedKey = column + e.Y/verticalSpacing*horizontalCharCount;

            // Catches presses in the leftover strip below the last row.
            if (pressedKey >= horizontalCharCount*verticalCharCount || pressedKey < 0)
            {
                return;
            }

            // Text is edited through the field rather than the Text setter, so the Numeric letter
            // mapping is not applied here; TextChanged is raised at the end instead.
            char key = keys[pressedKey/horizontalCharCount][pressedKey%horizontalCharCount];

            switch (key)
            {
                case '<':
                    // Math.Max keeps backspace on an empty string from passing a negative length.
                    text = text.Substring(0, Math.Max(0, text.Length - 1));
                    break;
                case '@':
                    // Switching grids leaves the text alone, but still falls through to the click
                    // sound and TextChanged below.
                    keys = alphaKeys;
                    invalidateKeyboardImage();
                    Invalidate();
                    break;
                case '#':
                    keys = alphaNumericKeys;
                    invalidateKeyboardImage();
                    Invalidate();
                    break;
                // The underscore key types a space, but its enabled check looks for '_' in
                // EnabledKeys.
                case '_':
                    //key is disabled
                    if (!String.IsNullOrEmpty(enabledKeys) && enabledKeys.IndexOf(key) == -1)
                    {
                        return;
                    }

                    text += " ";

                    break;
                case ' ':
                    // Blank keys are not drawn and do nothing.
                    return;
                default:
                    //key is disabled
                    if (!String.IsNullOrEmpty(enabledKeys) && enabledKeys.IndexOf(key) == -1)
                    {
                        return;
                    }

                    text += key;

                    break;
            }

            // Reached only when a key was accepted; the early returns above skip both the sound
            // and the event.
            DoClickSound();

            if (textChanged != null)
            {
                textChanged(this, new EventArgs());
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (pressedKey != -1)
            {
                pressedKey = -1;
            }
        }

        /// <summary>
        /// Invalidates the image of the keyboard, this should be called when something changes such as the size
        /// of the keyboard.
        /// </summary>
        private void invalidateKeyboardImage()
        {
            // Disposes the cached bitmap, not just the reference, before clearing it.
            if (keyboardBmp != null)
            {
                keyboardBmp.Dispose();
                keyboardBmp = null;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            // The cached image was sized for the old width and height, so it is discarded and
            // redrawn at the new size.
            invalidateKeyboardImage();
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            // Returns early when the control is already disposed, so a second call does nothing.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // Dropping subscribers on an explicit dispose keeps this control from holding
                // references to their handlers.
                textChanged = null;
            }

            base.Dispose(disposing);
        }
    }
}
