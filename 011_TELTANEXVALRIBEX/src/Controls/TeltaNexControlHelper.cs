/*
 * Copies one control's state onto another in two ways. CopyControl copies public read-write
 * properties by reflection and rebuilds child controls recursively, either through the designer
 * host or by direct construction. It then rebinds state-variable items through the recursive
 * Attach. CopySerializableControl instead writes the source to an XML string, can strip its first
 * Location attribute, and reads the text back into the target with FromXml or CopyFromXml between
 * BeginInit and EndInit. Failures in either path are logged and not rethrown.
 */
using System;
using System.IO;
using System.Xml;
using System.Reflection;
using System.ComponentModel.Design;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TELTANEX.VALRIBEX.Controls
{
    public class TeltaNexControlHelper
    {
        /// <summary>
        /// Hands the old control's StateVariableItems to the new one, then repeats the same step
        /// for each pair of child controls that both implement IHProSVControl.
        /// </summary>
        private static void Attach(IHProSVControl newCtrl, IHProSVControl oldCtrl)
        {
            newCtrl.Attach(oldCtrl.StateVariableItems);

            // Also attach child controls (when this is a container)
            // Variables are not copied, as the GUI item that binds is supposed
            // to get a new Handle after being copied
            Control newC = (Control)newCtrl;
            Control oldC = (Control)oldCtrl;

            // Children are paired by index, so the old control must have at least as many
            // children, in the same order, as the new one.
            for (int i = 0; i < newC.Controls.Count; i++)
            {
                if (newC.Controls[i] is IHProSVControl && oldC.Controls[i] is IHProSVControl)
                {
                    Attach((IHProSVControl)newC.Controls[i], (IHProSVControl)(oldC.Controls[i]));
                }
            }
        }

        /// <summary>
        /// Copies every public property that can be both read and written, except the ones skipped
        /// below, from oldCtrl to newCtrl. Child controls are then created or updated recursively,
        /// and state variables are rebound at the end.
        /// </summary>
        public static void CopyControl(Control newCtrl, Control oldCtrl, bool copyPosition, IDesignerHost host)
        {
            PropertyInfo[] pis = newCtrl.GetType().GetProperties();

            foreach (PropertyInfo pi in pis)
            {
                ParameterInfo[] ppp = pi.GetIndexParameters();
                foreach (ParameterInfo paramI in ppp)
                {
                    int x = paramI.Position;
                }

                // Setting Parent would move the new control into the old control's container.
                if (pi.Name == "Parent")
                {
                    continue;
                }

                // Site ties a component to its designer; copying it would give the new control the
                // old control's site.
                if (pi.Name == "Site")
                {
                    continue;
                }

                if (pi.Name == "WindowTarget")
                {
                    continue;
                }

                // With copyPosition false, Location is skipped and the new control keeps its own
                // position.
                if ((!copyPosition) && (pi.Name == "Location"))
                {
                    continue;
                }

                // A name already held by another component in the designer host cannot be reused.
                if ((pi.Name == "Name") && (host != null) && (host.Container.Components[oldCtrl.Name] != null)
                    && (host.Container.Components[oldCtrl.Name] != newCtrl))
                {
                    continue;
                }

                // Left, Top and Bounds are skipped as well, so position reaches the copy only
                // through Location and the copyPosition flag stays in control of it.
                if (pi.Name == "Bottom")
                {
                    continue;
                }
                else
                    if (pi.Name == "Left")
                    {
                        continue;
                    }
                    else
                        if (pi.Name == "Right")
                        {
                            continue;
                        }
                        else
                            if (pi.Name == "Top")
                            {
                                continue;
                            }
                            else
                                if (pi.Name == "Bounds")
                                {
                                    continue;
                                }
                                else
                                    if (pi.Name == "Controls")
                                    {
                                        // An empty target gets new children built from the old
                                        // ones; a target that already has children has them
                                        // updated in place.
                                        if (newCtrl.Controls.Count == 0)
                                        {

                                            // copy child controls
                                            List<Control> tmpControls = new List<Control>();

                                            for (int j = 0; j < oldCtrl.Controls.Count; j++)
                                            {
                                                Control ctrl = null;
                                                if (host != null)
                                                {
                                                    // The old child's name is reused only when no
                                                    // component in the host already holds it; with null,
                                                    // the host picks a name.
                                                    string childName = host.Container.Components[oldCtrl.Controls[j].Name] == null ? oldCtrl.Controls[j].Name : null;
                                                    ctrl = (Control)
                                                        host.CreateComponent(oldCtrl.Controls[j].GetType(), childName);
                                                    CopyControl(ctrl, oldCtrl.Controls[j], copyPosition, host);
                                                    ctrl.Show();
                                                }
                                                else
                                                {
                                                    // Without a host, each child type needs a public
                                                    // parameterless constructor; CreateControl then
                                                    // creates the child's handle.
                                                    ctrl = (Control)Activator.CreateInstance(oldCtrl.Controls[j].GetType());
                                                    CopyControl(ctrl, oldCtrl.Controls[j], copyPosition, host);
                                                    ctrl.CreateControl();
                                                }

                                                tmpControls.Add(ctrl);
                                            }
                                            // Children are first collected and then added in one
                                            // AddRange call, which keeps their original order.
                                            newCtrl.Controls.AddRange(tmpControls.ToArray());
                                        }
                                        else
                                        {
                                            // used for ControlBars - their child controls already exists
                                            for (int k = 0; k < newCtrl.Controls.Count; k++)
                                            {
                                                // Pairs children by index, so both controls need
                                                // matching child lists.
                                                CopyControl(newCtrl.Controls[k], oldCtrl.Controls[k], copyPosition, host);

                                                if (host != null)
                                                {
                                                    newCtrl.Controls[k].Show();
                                                }
                                            }
                                        }
                                    }
                                    else
                                        if (pi.CanRead && pi.CanWrite)
                                        {
                                            object val = pi.GetValue(oldCtrl, null);
                                            // The value is assigned as it stands, so a
                                            // reference-type property value ends up shared by both
                                            // controls.
                                            pi.SetValue(newCtrl, val, null);
                                        }
            }

            if (newCtrl is IHProSVControl && oldCtrl is IHProSVControl)
            {
                // A copydraw control often has no variables - they are held by parent
                // ctrlbar - very confusing...  Try/catch is just to insulate myself from potential problems...
                try
                {
                    // Any exception from rebinding is logged, and the copied properties stay in
                    // place.
                    Attach((IHProSVControl)newCtrl, (IHProSVControl)oldCtrl);
                }
                catch (Exception ex)
                {
                    EventLog.TeltaNexLog.Log(ex);
                }
            }
        }

        /// <summary>
        /// Copies the serializable control.
        /// </summary>
        /// <param name="newCtrl">The new ctrl.</param>
        /// <param name="szCtrl">The sz ctrl.</param>
        public static void CopySerializableControl(object newCtrl, IXMLSerializableControl szCtrl)
        {
            // Copies both location and name.
            CopySerializableControl(newCtrl, szCtrl, true, true);
        }


        /// <summary>
        /// Copies the serializable control.
        /// </summary>
        /// <param name="newCtrl">The new ctrl.</param>
        /// <param name="szCtrl">The sz ctrl.</param>
        /// <param name="copyLoc">if set to <c>true</c> [copy loc].</param>
        public static void CopySerializableControl(object newCtrl, IXMLSerializableControl szCtrl,
            bool copyLoc)
        {
            // Always copies the name.
            CopySerializableControl(newCtrl, szCtrl, copyLoc, true);
        }

        /// <summary>
        /// Copies the serializable control.
        /// </summary>
        /// <param name="newCtrl">The new ctrl.</param>
        /// <param name="szCtrl">A serialized control.</param>
        /// <param name="copyLoc">Flag how to copy serialized control</param>
        /// <param name="copyName">Flag how to copy serialized control</param>
        public static void CopySerializableControl(object newCtrl, IXMLSerializableControl szCtrl,
            bool copyLoc, bool copyName)
        {
            StringBuilder sb = new StringBuilder();
            TextWriter tw = new StringWriter(sb);
            // The source writes itself inside a wrapping "Control" element into an in-memory
            // string, and that text is then parsed back into newCtrl.
            XmlTextWriter xtw = new XmlTextWriter(tw);

            try
            {
                xtw.Formatting = Formatting.Indented;
                xtw.WriteStartElement("Control");
                szCtrl.ToXml(xtw);
                xtw.WriteEndElement();
                xtw.Flush();
            }
            catch (Exception ex)
            {
                EventLog.TeltaNexLog.Log(ex);
                // If serialization fails, newCtrl is left untouched.
                return;
            }
            finally
            {
                if (xtw != null)
                {
                    // Closing the XML writer also closes the StringWriter, but sb still holds the
                    // text that was written.
                    xtw.Close();
                }
            }

            string serializedString = sb.ToString();

            if (!copyLoc)
            {
                // For ` Location="10, 20"` the opening quote sits at loc+9, so the search from
                // loc+12 finds the closing quote at loc+16, and 17 characters are removed. Only
                // the first occurrence is removed.
                int loc = serializedString.IndexOf("Location=");
                if (loc > -1)
                {
                    int endQuots = serializedString.IndexOf("\"", loc + 12);
                    if (endQuots > -1)
                    {
                        serializedString = serializedString.Remove(loc, endQuots - loc + 1);
                    }
                }
            }

            XmlTextReader xtr = null;

            try
            {
                TextReader tr = new StringReader(serializedString);
                xtr = new XmlTextReader(tr);
                // Skipping whitespace means the first node read is the Control element itself.
                xtr.WhitespaceHandling = WhitespaceHandling.None;

                while (xtr.Read())
                {
                    switch (xtr.NodeType)
                    {
                        case XmlNodeType.Element:
                            string ctrlName;

                            switch (xtr.Name)
                            {
                                case "Control":

                                    string typeName = xtr.GetAttribute("Type");
                                    string typeAssembly = xtr.GetAttribute("Assembly");
                                    // The name is read before FromXml can change it, so it can be
                                    // restored afterwards.
                                    ctrlName = xtr.GetAttribute("Name");

                                    TeltaNexControl hpctrl = newCtrl as TeltaNexControl;
                                    if (hpctrl != null)
                                    {
                                        // Sets the flag and opens initialization before any values
                                        // are read, so the matching EndInit calls apply them
                                        // together.
                                        hpctrl.InCustomControlPanel = true;
                                        hpctrl.BeginInit();
                                    }

                                    if (newCtrl is IHProSVControl)
                                    {
                                        // The cast is to the TeltaNexSVControl class, so an
                                        // IHProSVControl that is not derived from it throws; the
                                        // catch below logs that.
                                        IHProSVControl newCtrlSv = (TeltaNexSVControl)newCtrl;

                                        if (newCtrl is IXMLSerializableControl)
                                        {
                                            if (copyName)
                                            {
                                                ((IXMLSerializableControl)newCtrlSv).FromXml(xtr);
                                            }
                                            else
                                            {
                                                ((IXMLSerializableControl)newCtrlSv).CopyFromXml(xtr);
                                            }
                                        }

                                        // for ctrlbar it needs end-init to update svItems
                                        if (hpctrl != null)
                                        {
                                            hpctrl.EndInit();
                                        }

                                        // Rebinding runs after EndInit, once the deserialized
                                        // items are in place.
                                        newCtrlSv.Attach();
                                    }
                                    else
                                        if (newCtrl is IHProContainer)
                                        {
                                            // Containers are deserialized and their initialization
                                            // closed, but no Attach call is made for them.
                                            IHProContainer newContainerCtrl = (IHProContainer)newCtrl;

                                            if (newCtrl is IXMLSerializableControl)
                                            {
                                                if (copyName)
                                                {
                                                    ((IXMLSerializableControl)newCtrl).FromXml(xtr);
                                                }
                                                else
                                                {
                                                    ((IXMLSerializableControl)newCtrl).CopyFromXml(xtr);
                                                }
                                            }

                                            if (hpctrl != null)
                                            {
                                                hpctrl.EndInit();
                                            }

                                        }
                                        else
                                            if (newCtrl is IXMLSerializableControl)
                                            {
                                                if (copyName)
                                                {
                                                    ((IXMLSerializableControl)newCtrl).FromXml(xtr);
                                                }
                                                else
                                                {
                                                    ((IXMLSerializableControl)newCtrl).CopyFromXml(xtr);
                                                }

                                                // for ctrlbar it needs end-init to update svItems
                                                if (hpctrl != null)
                                                {
                                                    hpctrl.EndInit();
                                                }
                                            }

                                    // FromXML changed the control's Name - put it back
                                    if ((newCtrl is IControlInfo) && (copyName))
                                    {
                                        ((IControlInfo)newCtrl).CtrlName = ctrlName;
                                    }

                                    // Only the first Control element is processed; once it has
                                    // been read, the method returns.
                                    return;

                            }
                            break;
                        case XmlNodeType.EndElement: // we are done.
                            // An end tag seen before any Control element ends the read without
                            // changing newCtrl.
                            return;
                    }
                }
            }
            catch (Exception ex)
            {
                EventLog.TeltaNexLog.Log(ex);
                // Parse or deserialization errors are logged and the target may stay partly
                // filled.
                return;
            }
            finally
            {
                if (xtr != null)
                {
                    xtr.Close();
                }
            }
        }
    }


}
