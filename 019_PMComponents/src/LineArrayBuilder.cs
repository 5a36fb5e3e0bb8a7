/*
 * Turns a dropped line-array toolbox item into speaker stacks on the venue surface and files them
 * under grouping-toolbox templates. DropAt stores the surface as the venue view model.
 * CreateLineArrayTemplateItem then takes one of two paths: it either generates a mirrored set of
 * StackCount stacks, or walks the item's XML "VenueGroup" tree, creating nested templates and one
 * stack per "VenueShape". Every created container's view model goes into one shared list. The
 * list's padded bounding box is then shifted so the whole group stays inside the venue bounds.
 * Stacks belonging together are cross-linked through AliasedArrays and AliasedArrayKeys.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Linq;

using TELTANEX.VALRIBEX;
using TELTANEX.VALRIBEX.Storage;

using Foundation;           // TelnetLog
using Foundation.Interfaces;
using Foundation.Interfaces.PMComponents;
using Utilities;
using Utilities.ViewModels;

using Components;
using ControlPanels;          // ContainerPanelViewModel
using PMComponents;
using PMComponents.Interfaces;
using PMComponents.ViewModels;



namespace PMComponents
{
    /// <summary>
    /// Holds one LineArrayItem for its whole life; each DropAt builds that item's stacks and
    /// templates onto whichever surface it is given.
    /// </summary>
    public class LineArrayBuilder : IDropAt<ContainerPanelViewModel>
    {
        /// <summary>
        /// Track Array type because we vary so much based on type
        /// </summary>
        private enum DroppedArrayType
        {
            /// <summary>
            /// Stays the value when the XML has no DroppedArrayType attribute; ConvertToSpeakerType
            /// maps it, like ColumnStack, to SpeakerContainers.Speaker.
            /// </summary>
            Invalid = 0,
            /// <summary>
            /// Enum.Parse matches member names, not these Description texts, so XML attribute
            /// values must read like "RowStack" or "ColumnStack".
            /// </summary>
            [Description("Row Stack")]
            RowStack,
            [Description("Column Stack")]
            ColumnStack,
            [Description("Flown Array")]
            FlownArray,
            [Description("Distributed Fill")]
            DistributedFill,
        };

        /// <summary>
        /// Set only by the constructor; every drop rebuilds from this same item.
        /// </summary>
        PMComponents.ViewModels.LineArrayItem LineArray { get; set; }
        /// <summary>
        /// Assigned on each DropAt; it stays null when the surface is not an IPMVenueViewModel, and
        /// every method below reads it through VenueViewModel or Surface.
        /// </summary>
        IPMVenueViewModel _venueViewModel;
        private IPMVenueViewModel VenueViewModel { get { return _venueViewModel; } }
        /// <summary>
        /// Added to every item's width in GetPaddedRectForArrayTemplate, so the bounding box
        /// reserves room to the right of each container.
        /// </summary>
        public static readonly int MaxIconWidth = 700;

        /// <summary>
        /// Height reserved for the icon text box area.
        /// </summary>
        const int IconTextHeight = 51;

        /// <summary>
        /// Padding added around each item.
        /// </summary>
        const int ItemPadding = 9;

        /// <summary>
        /// Same backing field as VenueViewModel.
        /// </summary>
        IPMVenueViewModel Surface { get { return _venueViewModel; } }
        public LineArrayBuilder(LineArrayItem lineArray)
        {
            LineArray = lineArray;
        }

        /// <summary>
        /// The surface must be stored first because the builder, the bounds check and ZoomToFit all
        /// read it; the document is marked dirty only after the stacks exist.
        /// </summary>
        public void DropAt(Point point, ISurface surface)
        {
            _venueViewModel = surface as IPMVenueViewModel;
            CreateLineArrayTemplateItem(point, LineArray);
            if (Utilities.TeltaNexApplication.PMPreferences.AutomaticZoomFitEnabled)
            {
                VenueViewModel.ZoomToFit();
            }
            Caretaker.Instance.SetIsDirtyManually(ManualSetDirtyReason.TemplateDrop);
        }

        private void CreateLineArrayTemplateItem(Point location, LineArrayItem item)
        {
            SpeakerTemplate atTemplate = null;
            var viewModels = new List<ContainerPanelViewModel>();

            // Variable-count items ignore any "VenueGroup" children and generate their stacks from
            // the top-level template attributes.
            if (item.IsVariableCount)
            {
                atTemplate = CreateVariableNumStacks(item, location, viewModels);
            }
            else
            {
                XElement xmlTemplate = item.TheTemplate;
                // The toolbox name becomes the root template, and its GuidId is the parent of
                // every top-level group.
                var template = GroupingToolboxViewModel.AddMasterTemplate(item.ToolboxName);
                System.Guid atParent = template.GuidId;
                IEnumerable<XElement> xTemplates = xmlTemplate.Elements("VenueGroup");

                foreach (XElement xt in xTemplates.ToArray())
                {
                    ExtractTemplatesOrArrays(xt, location, viewModels, atParent);
                }
            }

            // Runs once, after both paths have filled viewModels, so the whole drop is shifted as
            // one block rather than per group.
            SetLocationForArrayTemplate(viewModels);
        }

        /// <summary>
        /// Recursive: a group with child "VenueGroup" elements becomes a named template and
        /// recurses. A leaf group may become a named template, and each "VenueShape" under it
        /// becomes one stack. All view models accumulate in viewModels across the recursion.
        /// </summary>
        private void ExtractTemplatesOrArrays(XElement xmlTemplate, Point location, List<ContainerPanelViewModel> viewModels, System.Guid parent)
        {
            IEnumerable<XElement> items = xmlTemplate.Elements("VenueGroup");
            // Local to this call, so aliasing and ArrayChildrenKeys only ever cover the shapes of
            // one leaf group.
            List<ContainerPanelViewModel> vms = new List<ContainerPanelViewModel>();
            if (items.Any())
            {
                // A group with subgroups must carry a Name attribute; reading Value on a missing
                // attribute throws a NullReferenceException.
                string groupName = xmlTemplate.Attribute("Name").Value;
                var vge = GroupingToolboxViewModel.AddTemplate(groupName, parent);
                Guid atParent = vge.GuidId;
                foreach (XElement e in items.ToArray())
                {
                    ExtractTemplatesOrArrays(e, location, viewModels, atParent);
                }
            }
            else
            {
                XAttribute groupNameAttr = xmlTemplate.Attribute("Name");
                // An unnamed leaf group adds no template of its own, so its arrays are attached to
                // the parent template.
                Guid atParentOfChildren = parent;
                if (object.ReferenceEquals(groupNameAttr, null) == false)
                {
                    // we have a template and it parent is correct

                    string templateName = groupNameAttr.Value;
                    var vge = GroupingToolboxViewModel.AddTemplate(templateName, parent);
                    atParentOfChildren = vge.GuidId;
                }

                // now iterate through all array descriptions in template
                items = xmlTemplate.Descendants("VenueShape");
                List<TELTANEX.VALRIBEX.Storage.CircuitableGriddedNodeCollection> arraysInGroup = new List<TELTANEX.VALRIBEX.Storage.CircuitableGriddedNodeCollection>();
                foreach (XElement xArray in items.ToArray())
                {
                    CreateDroppedArray(xArray, location, vms, arraysInGroup);
                }

                // add these view models to our list
                viewModels.AddRange(vms);

                // Links each array to every other array in the same group; for arrays A, B and C,
                // A gains B and C, B gains A and C, and so on.
                if (arraysInGroup.Count > 1)
                {
                    // assemble aliasedArray (back links)
                    foreach (var cgnc in arraysInGroup)
                    {
                        var bg = cgnc.AliasedArrays;
                        var bp = arraysInGroup;
                        bg.AddRange(bp.Where(arr => arr.ID != cgnc.ID));

                        // The keys are taken from the whole AliasedArrays list as it stands after
                        // the append, not only from the entries just added.
                        var blah = cgnc.AliasedArrayKeys;
                        var blah2 = cgnc.AliasedArrays;
                        blah.AddRange(blah2.Select(arr => arr.Key));
                    }
                }
                // Resolves either the leaf's own named template or, for an unnamed leaf, the
                // parent passed in.
                var template = GroupingToolboxViewModel.GetTemplate(atParentOfChildren);

                if (object.ReferenceEquals(template, null))
                {
                    // huh? a leaf item who's dump template was lost?!?
                    return;
                }
                template.ArrayChildrenKeys.AddRange(vms.Select(vm => vm.Model.Key));
            }
        }

        /// <summary>
        /// Shifts so the padded box lies inside the venue bounds. The left edge is compared with
        /// Bounds.TopLeft.X, the right edge with Bounds.Width. Example: box X=4000, Width=1500 and
        /// Bounds.Width=5000 give xShift = 5000 - 5500 = -500. When the box is left of the bounds
        /// the left check wins, so an over-wide box is aligned left.
        /// </summary>
        private void SetLocationForArrayTemplate(List<ContainerPanelViewModel> viewModels)
        {
            var testRect = GetPaddedRectForArrayTemplate(viewModels);
            double xShift = 0;
            double yShift = 0;

            // adjust items if off screen
            if (testRect.X < VenueViewModel.Bounds.TopLeft.X)
            {
                xShift = VenueViewModel.Bounds.TopLeft.X - testRect.X;
            }
            else if ((testRect.X + testRect.Width) > VenueViewModel.Bounds.Width)
            {
                xShift = VenueViewModel.Bounds.Width - (testRect.X + testRect.Width);
            }

            if (testRect.Y < VenueViewModel.Bounds.TopLeft.Y)
            {
                yShift = VenueViewModel.Bounds.TopLeft.Y - testRect.Y;
            }
            else if ((testRect.Y + testRect.Height) > VenueViewModel.Bounds.Height)
            {
                yShift = VenueViewModel.Bounds.Height - (testRect.Y + testRect.Height);
            }

            // Location is rebuilt from LocationHint plus the shift, so any Location set while the
            // stack was added is replaced.
            foreach (var vm in viewModels)
            {
                // the point
                vm.Location = new Point((vm.Model.LocationHint.X + xShift), vm.Model.LocationHint.Y + yShift);
            }
        }

        /// <summary>
        /// Builds a fresh list from the surface's current items on every get.
        /// </summary>
        public List<ICircuitableContainerViewModel> CircuitableContainers
        {
            get
            {
                return Surface.Items.OfType<ICircuitableContainerViewModel>().ToList();
            }
        }

        /// <summary>
        /// Returns the union of padded rectangles. Each one is ItemWidth + 700 + 9 wide and
        /// ItemHeight + 9 + 51 high. An item at (100,200) with size 300x400 gives
        /// Rect(100,200,1009,460). With no models the vertices stay null and an empty Rect comes
        /// back.
        /// </summary>
        private static Rect GetPaddedRectForArrayTemplate(IEnumerable<ContainerPanelViewModel> models)
        {
            Point[] vertices = null;
            foreach (ContainerPanelViewModel vm in models)
            {
                var item = vm.Model;
                double width = item.ItemWidth + MaxIconWidth + ItemPadding;
                double height = item.ItemHeight + ItemPadding + IconTextHeight;

                var rect = new Rect(item.LocationHint.X, item.LocationHint.Y, width, height);
                Point[] testVertices = CalculateVertices(rect);

                // Merges the new corners into the running box. Example: running (0,0)-(100,100)
                // and new (50,-20)-(200,80) give top -20 and right 200, while bottom 100 and left
                // 0 are kept, so the result is Rect(0,-20,200,120).
                if (vertices != null)
                {
                    if (testVertices[0].Y < vertices[0].Y)
                    {
                        vertices[0].Y = testVertices[0].Y;
                        vertices[1].Y = testVertices[1].Y;
                    }

                    if (testVertices[2].Y > vertices[2].Y)
                    {
                        vertices[2].Y = testVertices[2].Y;
                        vertices[3].Y = testVertices[2].Y;
                    }

                    if (testVertices[0].X < vertices[0].X)
                    {
                        vertices[0].X = testVertices[0].X;
                        vertices[2].X = testVertices[2].X;

                    }

                    if (testVertices[1].X > vertices[1].X)
                    {
                        vertices[1].X = testVertices[1].X;
                        vertices[3].X = testVertices[3].X;
                    }
                }
                else
                {
                    // The first item's array is adopted and mutated by later merges; that is
                    // harmless because CalculateVertices returns a new array each call.
                    vertices = testVertices;
                }
            }
            return CalculateRect(vertices);
        }

        /// <summary>
        /// Take an input rect and returns a list of 4 points that describe the vertices in this order:
        /// upper left, upper right, lower left, lower right.
        /// </summary>
        private static Point[] CalculateVertices(Rect itemRect)
        {
            var vertices = new[]
               {
                    new Point(itemRect.X,                   itemRect.Y),
                    new Point(itemRect.X + itemRect.Width,  itemRect.Y),
                    new Point(itemRect.X,                   itemRect.Y + itemRect.Height),
                    new Point(itemRect.X + itemRect.Width,  itemRect.Y + itemRect.Height)
               };
            return vertices;
        }

        /// <summary>
        /// Reads only the upper-left point, the upper-right X and the lower-left Y. Any null array
        /// or one of the wrong length gives a zero-size Rect at the origin.
        /// </summary>
        private static Rect CalculateRect(Point[] vertices)
        {
            if ((vertices != null) && (vertices.Length == 4))
            {
                double x = vertices[0].X;
                double y = vertices[0].Y;
                double width = vertices[1].X - x;
                double height = vertices[2].Y - y;
                var result = new Rect(x, y, width, height);
                return result;
            }
            return new Rect();
        }

        /// <summary>
        /// Create just N stacks...
        /// </summary>
        private SpeakerTemplate CreateVariableNumStacks(LineArrayItem item, Point location, List<ContainerPanelViewModel> viewModels)
        {
            XElement xmlTemplate = item.TheTemplate;
            var droppedArrayType = DroppedArrayType.Invalid;
            XAttribute attr = xmlTemplate.Attribute("DroppedArrayType");
            if (attr != null)
            {
                // Enum.Parse throws on a name that is not a DroppedArrayType member.
                droppedArrayType = (DroppedArrayType)Enum.Parse(typeof(DroppedArrayType), attr.Value);
            }

            // Here VenueX/VenueY is a step between neighbours: with step (1000,0), stack 2 lands
            // at location + (2000,0).
            var stepAwayOffset = new Vector((System.Convert.ToSingle(xmlTemplate.Attribute("VenueX").Value)), (System.Convert.ToSingle(xmlTemplate.Attribute("VenueY").Value)));

            // Six rows per column unless the template gives "Slots".
            ushort slots = 6;
            attr = xmlTemplate.Attribute("Slots");
            if (attr != null)
            {
                slots = System.Convert.ToUInt16(attr.Value);
            }

            // Entries stay null for any stack that DoAddStack does not return as a
            // CircuitableGriddedNodeCollection.
            TELTANEX.VALRIBEX.Storage.CircuitableGriddedNodeCollection[] stacks = new TELTANEX.VALRIBEX.Storage.CircuitableGriddedNodeCollection[item.StackCount];

            for (int ii = 0; ii < item.StackCount; ii++)
            {
                Vector thisOffset = new Vector(stepAwayOffset.X * ii, stepAwayOffset.Y * ii);
                Point thisLocation = location + thisOffset;
                var name = MakeVariableStackName(ii, item.StackCount);
                var speakerType = ConvertToSpeakerType(droppedArrayType);

                // This path creates separate stacks, so a FlownArray type mapping to
                // SpeakerContainers.Array is asserted against.
                TelnetLog.Assert(speakerType != SpeakerContainers.Array);

                var newStack = Surface.DoAddStack(name, thisLocation, NodeCollectionManager.Instance.RootNodeCollection.Key, speakerType) as TELTANEX.VALRIBEX.Storage.CircuitableGriddedNodeCollection;

                if (newStack != null)
                {
                    // Sidefill stacks are forced to one slot; slots persists across iterations,
                    // but every stack here shares one speakerType.
                    if (speakerType == SpeakerContainers.Sidefill)
                    {
                        slots = 1;
                    }
                    newStack.DefaultColumnHeight = slots;
                    newStack.AssociatedRackOrientation = FindHouseOrientation(ii, item.StackCount);
                    // Default the offset between speaker rack and amp rack to 500.
                    if (droppedArrayType != DroppedArrayType.RowStack)
                    {
                        // Non-row stacks get a default amp-rack suggestion 500 units below, in a
                        // 2000x10000 region.
                        newStack.SuggestedOffsetFrom = TELTANEX.VALRIBEX.Storage.OffsetOrientation.Bottom;
                        newStack.SuggestedRackOffset = new Vector(0, 500);
                        newStack.SuggestedRackRegion = new Size(2000, 10000);
                    }
                    // The template loop below reads viewModels[ii] and stacks[ii] with one index,
                    // so this list is expected to hold one entry per stack, in stack order.
                    var speakerViewModel = FindElement(newStack) as SpeakerCollectionBaseViewModel;
                    viewModels.Add(speakerViewModel);
                    stacks[ii] = newStack;
                }
            }

            string prefix = string.Empty;
            if (droppedArrayType == DroppedArrayType.ColumnStack)
                prefix = "Column Stacks";
            else if (droppedArrayType == DroppedArrayType.RowStack)
                prefix = "Row Stacks";
            // For example, four column stacks give "4-PT Column Stacks"; types other than column
            // or row stacks keep an empty suffix after "4-PT ".
            prefix = string.Format("{0}-PT {1}", item.StackCount, prefix);

            // now add the template items
            SpeakerTemplate atTemplate = GroupingToolboxViewModel.AddMasterTemplate(prefix);

            // Pairs each left index with its mirror. For five stacks, halfCount is 3, giving the
            // pairs (0,4) "LL + RR", (1,3) "Left + Right" and (2,2) "Center".
            int halfCount = (item.StackCount + 1) / 2;
            for (int ii = 0; ii < halfCount; ii++)
            {
                string groupName;
                                  
                int mirrorIdx = item.StackCount - ii - 1;
                if (IsCenter(ii, item.StackCount))
                {
                    groupName = "Center";
                }
                else
                {
                    var left = MakeVariableStackName(ii, item.StackCount);
                    var right = MakeVariableStackName(mirrorIdx, item.StackCount);
                    groupName = string.Format("{0} + {1}", left, right);
                }
                SpeakerTemplate template = GroupingToolboxViewModel.AddTemplate(groupName, atTemplate.GuidId);

                var atVM = viewModels[ii];
                TelnetLog.Assert(atVM != null);
                template.ArrayChildrenKeys.Add(atVM.Key);

                // Only an odd count's middle stack has ii == mirrorIdx; it is added once and gets
                // no alias.
                if (ii != mirrorIdx)
                {
                    atVM = viewModels[mirrorIdx];
                    TelnetLog.Assert(atVM != null);
                    template.ArrayChildrenKeys.Add(atVM.Key);

                    // Add LeftStack and RightStack to the AliasedArrays collection...
                    stacks[ii].AliasedArrays.Add(stacks[mirrorIdx]);
                    // The links go both ways, so each side's stack can reach its mirror.
                    stacks[ii].AliasedArrayKeys.Add(stacks[mirrorIdx].Key);
                    stacks[mirrorIdx].AliasedArrays.Add(stacks[ii]);
                    stacks[mirrorIdx].AliasedArrayKeys.Add(stacks[ii].Key);
                }
            }

            return atTemplate;
        }

        /// <summary>
        /// Only odd totals have a center, at index total/2; for a total of 3 that is index 1.
        /// </summary>
        bool IsCenter(int idx, int total)
        {
            return (total % 2 == 1) && (idx == (total / 2));
        }

        /// <summary>
        /// Strictly below total/2; callers test IsCenter first, so an odd count's middle index
        /// never reaches this check as left.
        /// </summary>
        bool IsLeft(int idx, int total)
        {
            return (idx < (total / 2));
        }

        /// <summary>
        /// The letter count is the distance from the middle. For a total of 6, index 0 gives "LLL",
        /// 2 gives "Left", 3 gives "Right" and 5 gives "RRR"; a count of one becomes the word form.
        /// </summary>
        string MakeVariableStackName(int idx, int total)
        {
            if (IsCenter(idx, total))
            {
                return "Center";
            }
            else if (IsLeft(idx, total))
            {
                int numL = total / 2 - idx;

                if (numL == 1) return "Left";

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < numL; i++)
                {
                    sb.Append("L");
                }
                return sb.ToString();
            }
            else
            {
                int numR = idx - total / 2;
                // With an even total, index total/2 is already the first right stack, so the count
                // is raised by one: total 4, index 2 gives 0 + 1 = "Right".
                if (total % 2 == 0)
                    numR++;

                if (numR == 1) return "Right";

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < numR; i++)
                {
                    sb.Append("R");
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Uses the same center/left/right split as MakeVariableStackName, so a stack's name and
        /// its rack orientation always agree.
        /// </summary>
        TELTANEX.VALRIBEX.Storage.HouseOrientation FindHouseOrientation(int idx, int total)
        {
            if (IsCenter(idx, total))
            {
                return TELTANEX.VALRIBEX.Storage.HouseOrientation.Center;
            }
            else if (IsLeft(idx, total))
            {
                return TELTANEX.VALRIBEX.Storage.HouseOrientation.Left;
            }
            return TELTANEX.VALRIBEX.Storage.HouseOrientation.Right;
        }

        /// <summary>
        /// DistributedFill maps to Sidefill, FlownArray to Array and RowStack to Ground;
        /// ColumnStack and Invalid fall through to Speaker.
        /// </summary>
        static SpeakerContainers ConvertToSpeakerType(DroppedArrayType droppedArrayType)
        {
            const SpeakerContainers Default = SpeakerContainers.Speaker;

            if (droppedArrayType == DroppedArrayType.DistributedFill)
            {
                return SpeakerContainers.Sidefill;
            }
            else if (droppedArrayType == DroppedArrayType.FlownArray)
            {
                return SpeakerContainers.Array;
            }
            else if (droppedArrayType == DroppedArrayType.RowStack)
            {
                return SpeakerContainers.Ground;
            }
            return Default;
        }

        /// <summary>
        /// Builds one stack from a "VenueShape". VenueX, VenueY and Name are required, while the
        /// optional attributes overwrite the defaults DoAddStack leaves. On success the view model
        /// goes to viewModels and the model to arraysInGroup.
        /// </summary>
        private void CreateDroppedArray(XElement xArray, Point location, List<ContainerPanelViewModel> viewModels, List<TELTANEX.VALRIBEX.Storage.CircuitableGriddedNodeCollection> arraysInGroup)
        {
            var droppedArrayType = DroppedArrayType.Invalid;
            XAttribute attr = xArray.Attribute("DroppedArrayType");
            if (attr != null)
            {
                droppedArrayType = (DroppedArrayType)Enum.Parse(typeof(DroppedArrayType), attr.Value);
            }
            else
            {
                // every array we drop should have this...
                TelnetLog.Fail("Dropped Array Type attribute not set in templates.xmo file");
            }

            // Unlike the variable path, VenueX/VenueY here is a fixed offset from the drop point
            // rather than a per-stack step.
            Point venueOffset = new Point((System.Convert.ToSingle(xArray.Attribute("VenueX").Value)), (System.Convert.ToSingle(xArray.Attribute("VenueY").Value)));
            Point thisLocation = venueOffset + new Vector(location.X, location.Y);
            string name = xArray.Attribute("Name").Value;
            var speakerType = ConvertToSpeakerType(droppedArrayType);
            var newArray = Surface.DoAddStack(name, thisLocation, NodeCollectionManager.Instance.RootNodeCollection.Key, speakerType) as TELTANEX.VALRIBEX.Storage.CircuitableGriddedNodeCollection;

            // we can't handle failure at this point...
            if (newArray == null)
            {
                // The shape is skipped with nothing added to either list, so it gets no aliasing
                // and no template membership.
                return;
            }

            attr = xArray.Attribute("AmplificationOrder");
            if (attr != null)
            {
                newArray.AmplificationOrder = System.Convert.ToInt16(attr.Value);
            }

            attr = xArray.Attribute("Slots");
            if (attr != null)
            {
                newArray.DefaultColumnHeight = System.Convert.ToUInt16(attr.Value);
            }

            attr = xArray.Attribute("HouseOrientation");
            if (attr != null)
            {
                // Enum.Parse throws if the value is not a HouseOrientation name.
                newArray.AssociatedRackOrientation = (HouseOrientation)Enum.Parse(typeof(HouseOrientation), attr.Value);
            }

            if (droppedArrayType == DroppedArrayType.ColumnStack)
            {
                // Only column stacks read a "Columns" count.
                ReadGroundStackAttributes(xArray, newArray);
            }

            IEnumerable<XElement> suggestions = xArray.Descendants("RackSuggestion");

            // Default the offset between speaker rack and amp rack to 500.
            if (droppedArrayType != DroppedArrayType.RowStack)
            {
                // These defaults are overwritten below when a RackSuggestion exists; a RowStack
                // without one keeps whatever DoAddStack set.
                newArray.SuggestedOffsetFrom = TELTANEX.VALRIBEX.Storage.OffsetOrientation.Bottom;
                newArray.SuggestedRackOffset = new Vector(0, 500);
                newArray.SuggestedRackRegion = new Size(2000, 10000);
            }
            // Reuses the sequence when it is already an array and otherwise enumerates it once.
            XElement[] rackSuggestions = suggestions as XElement[] ?? suggestions.ToArray();
            if (rackSuggestions.Any())
            {
                // we'll only look at the first one...
                XElement xmlRack = rackSuggestions.ElementAt(0);
                // The suggestion must carry VenueX, VenueY, Width, Height and SuggestedOffsetFrom;
                // a missing one throws on reading Value.
                var offset = new Vector(
                    (Convert.ToDouble(xmlRack.Attribute("VenueX").Value)),
                    (Convert.ToDouble(xmlRack.Attribute("VenueY").Value))
                );
                newArray.SuggestedRackOffset = offset;

                var region = new Size(
                    Convert.ToDouble(xmlRack.Attribute("Width").Value),
                    Convert.ToDouble(xmlRack.Attribute("Height").Value)
                );
                newArray.SuggestedRackRegion = region;
                newArray.SuggestedOffsetFrom = (TELTANEX.VALRIBEX.Storage.OffsetOrientation)Enum.Parse(typeof(TELTANEX.VALRIBEX.Storage.OffsetOrientation), xmlRack.Attribute("SuggestedOffsetFrom").Value);
            }
            // The "as" cast yields null if the found object is not a ContainerPanelViewModel, and
            // that null is still added.
            viewModels.Add(FindElement(newArray) as ContainerPanelViewModel);
            arraysInGroup.Add(newArray);
        }

        /// <summary>
        /// Only grows the stack: columns are inserted at index 0 until ColumnCount reaches the
        /// target, so 1 existing and "Columns" = 3 give two inserts, and a larger existing count is
        /// left alone.
        /// </summary>
        private void ReadGroundStackAttributes(XElement xArray, TELTANEX.VALRIBEX.Storage.CircuitableGriddedNodeCollection model)
        {
            XAttribute attr = xArray.Attribute("Columns");
            if (attr != null)
            {
                int numColumns = int.Parse(attr.Value);
                while (model.ColumnCount < numColumns)
                {
                    model.InsertColumn(0);
                }
            }
        }

        /// <summary>
        /// Looks up the surface object by the model's Key.
        /// </summary>
        private IVenueObject FindElement(IVenueItem item)
        {
            return VenueViewModel.Find(item.Key);
        }
    }


}
