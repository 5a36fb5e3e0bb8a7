/*
 * Opens an input editor for a state variable: a modal alphanumeric keypad for string data, a
 * modeless drop-down list for serial-device data, or otherwise a modal numeric keypad bounded by
 * the variable's minimum and maximum. Each branch sets the form size first, because PositionKeypad
 * reads m_keypadForm.Size. If a modal keypad closes with OK, its value replaces m_value, which
 * Value exposes; otherwise the initial value stays. The list box can call ListBoxTeardown, after
 * which later calls no longer spawn a drop-down.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Foundation;
using TELTANEX.VALRIBEX.Storage;

namespace TELTANEX.VALRIBEX.Controls.Keypad
{
  public class TeltaNexKeyPad
  {
     private string m_value;

     private StateVariable m_sv;
     private Form m_keypadForm = new Form();
     /// <summary>
     /// Once set by ListBoxTeardown, this flag is never cleared, so no further drop-downs open from
     /// this instance.
     /// </summary>
     private bool m_inTeardown = false;

     public TeltaNexKeyPad()
     {
     }

     public TeltaNexKeyPad(StateVariable sv)
     {
        this.m_sv = sv;
     }

     public string Value { get { return m_value; } }

     /// <summary>
     /// Shows the keypad or drop-down list that matches the state variable.
     /// </summary>
     /// <param name="location">the location of where the keypad will appear</param>
     /// <param name="applicationSize">the size of what the location is relative to</param>
     public void CreateKeypadForm(Point location, Size applicationSize, string initValue, string unitString)
    {
      if (m_sv == null)
        return;

      m_value = initValue;

      IKeyPad numpad;
      if (m_sv.DataType == eSvValueTypes.String)
      {
         numpad = new TeltaNexAlphaNumKeypad(m_value);
        m_keypadForm.Size = new Size(691, 279);
      }
      else if (m_sv.ControlLaw == eSvControlLaw.SERIAL_DEVICE_DATA)
      {
        numpad = null;
      }
      else
      {
        // True only when the state variable is a buddy in the Independent processing group.
        bool isBuddy = false;
        ISVBuddiesBase buddy = m_sv as ISVBuddiesBase;
        if (m_sv != null && buddy != null && buddy.MyBuddyGroup == BuddyProcessingGroups.Independent)
          isBuddy = true;

        eSvUnits _unitString = m_sv.UnitType;
        // A supplied unit name overrides the variable's own unit; Enum.Parse throws if the name
        // matches no eSvUnits member.
        if (unitString != null)
          _unitString = (eSvUnits)Enum.Parse(typeof(eSvUnits), unitString);

        numpad = new TeltaNexNumericKeyPad(m_value, _unitString,
                                       m_sv.ParameterMin, 
                                       m_sv.ParameterMax, 
                                       isBuddy);
        m_keypadForm.Size = new Size(250, 296);
      }
     
      Point loc = PositionKeypad(location, applicationSize);
                  
      if (numpad != null)
      {
         m_keypadForm = (Form)numpad;
         m_keypadForm.ShowInTaskbar = false;
         m_keypadForm.StartPosition = FormStartPosition.Manual;
         m_keypadForm.DesktopLocation = loc;

         // Blocks until the keypad closes.
         DialogResult result = m_keypadForm.ShowDialog();
         if (result == DialogResult.OK)
         {
            m_value = numpad.Value;
            return;
         }
       }
       else if (!m_inTeardown)
       {
         // The drop-down is shown modeless, so m_value is not updated here.
         SpawnDropdown(m_sv, location);
       }
    }

    internal void ListBoxTeardown()
    {
      m_inTeardown = true;
    }

    private void SpawnDropdown(StateVariable sv, Point location)
    {
      SingleControlForm form = new SingleControlForm();
      TeltaNexListBox listbox = new TeltaNexListBox(this);
      StateVariableItem item = new StateVariableItem(sv);
      listbox.Attach(item);
      listbox.Font = new Font("MS San Serif", 10, FontStyle.Regular);
      listbox.BackColor = Color.White;
      listbox.ForeColor = Color.Black;
      listbox.Location = Point.Empty;
      int maxLength = 0;
      foreach (DiscreteItem i in listbox.ValueArray)
      {
        if (i.Label.Length > maxLength)
          maxLength = i.Label.Length;
      }
      // Estimates the width as the longest label's character count times the font's point size,
      // e.g. 8 characters at 10 pt gives 80 pixels.
      maxLength *= (int)listbox.Font.SizeInPoints;
      listbox.Size = new Size(maxLength, listbox.IdealHeight);
      form.Location = location;
      form.ShowInTaskbar = false;
      form.Controls.Add(listbox);
      listbox.Show();
      form.Show();
    }

    private Point PositionKeypad(Point location, Size applicationSize)
    {
       Point loc = new Point();
       // With an 800-wide application, a 250-wide form and X = 700, 700 + 125 exceeds 800, so X
       // becomes 700 - 150 - 5 = 545, leaving the right edge 5 pixels inside; otherwise the form
       // is centred on the point.
       if (location.X + m_keypadForm.Size.Width / 2 > applicationSize.Width)
       {
          loc.X = location.X - (location.X + m_keypadForm.Size.Width - applicationSize.Width) - 5;
       }
       else
       {
          loc.X = location.X - m_keypadForm.Size.Width / 2;
       }
       // A negative X is moved to 5.
       if (loc.X < 0)
       {
          loc.X += Math.Abs(loc.X) + 5;
       }

       // The form opens 15 pixels below the point unless its bottom would come within 10 pixels of
       // the bottom edge, in which case it opens above.
       if (location.Y + m_keypadForm.Size.Height > applicationSize.Height - 10)
       {
          loc.Y = location.Y - m_keypadForm.Size.Height - 15;
       }
       else
       {
          loc.Y = location.Y + 15;
       }
       if (loc.Y < 0)
       {
          loc.Y += Math.Abs(loc.Y) + 5;
       }

       return loc;
    }
  }
}
