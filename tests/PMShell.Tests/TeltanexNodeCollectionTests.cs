/*
 * Tests venue folders (NodeCollection) and grids (GriddedNodeCollection). Folders are checked for
 * nesting, path and key lookup, moving to a new parent and XML round trips. Grids are checked for
 * how items are placed in cells, how columns grow and shrink, and how positions survive being read
 * back from XML.
 */
using System.Drawing;
using NUnit.Framework;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;

namespace PMShell.Tests
{
   /// <summary>
   /// The venue's folders and grids (NodeCollection, GriddedNodeCollection).
   /// </summary>
   [TestFixture]
   public class TeltanexNodeCollectionTests
   {
      [Test]
      public void NodeCollection_FoldersNestByPathAndAreFoundByPathAndKey()
      {
         var root = new RootNodeCollection();
         var hall = new NodeCollection { Name = "Hall" };
         var stage = new NodeCollection { Name = "Stage" };
         root.Add(hall);
         hall.Add(stage);

         Assert.That(root.Path, Is.EqualTo("\\"));
         // A path puts each ancestor's name between backslashes, and the root alone is one
         // backslash. Root, then Hall, then Stage gives \Hall\Stage\.
         Assert.That(stage.Path, Is.EqualTo("\\Hall\\Stage\\"));
         Assert.That(root.FindCollection("\\Hall\\Stage\\"), Is.SameAs(stage));
         Assert.That(root.GetByElementKey(stage.Key), Is.SameAs(stage));
         Assert.That(root.Contains(stage), Is.True);
         // Deletion order puts a child before its parent: stage, then hall.
         Assert.That(root.GetChildrenInDeletionOrder(), Is.EqualTo(new IVenueItem[] { stage, hall }));

         // Adding stage to root moves it: hall is left empty and stage's path is rebuilt from its
         // new parent.
         root.Add(stage);
         Assert.That(hall.Count, Is.EqualTo(0));
         Assert.That(stage.Path, Is.EqualTo("\\Stage\\"));
         Assert.That(hall.CanAdd(root), Is.False, "a collection cannot take in its own ancestor");
      }

      [Test]
      public void NodeCollection_XmlRoundTripKeepsNameKeyAndView()
      {
         var group = new NodeCollection("Balcony") { Scale = 0.3, Size = new Size(200, 100),
            LocationHint = new Point(5, 7), ScrollPos = new Point(1, 2) };
         var xml = group.ToXml();

         Assert.That(xml.Element("VenueCollectionKey").Attribute("Value").Value, Is.EqualTo(group.Key.ToXmlAttributeString()));
         // The reader gets the saved key and an empty name, so the name asserted below can only
         // have come from FromXml.
         var read = new NodeCollection(string.Empty, group.Key);
         read.FromXml(xml);
         Assert.That(read.Name, Is.EqualTo("Balcony"));
         Assert.That(read.Scale, Is.EqualTo(0.3));
         Assert.That(read.Size, Is.EqualTo(group.Size));
         Assert.That(read.LocationHint, Is.EqualTo(group.LocationHint));
         Assert.That(read.ScrollPos, Is.EqualTo(group.ScrollPos));
      }

      [Test]
      public void GriddedNodeCollection_PlacesItemsInFreeCellsAndAddsColumnsWhenFull()
      {
         // With DefaultColumnHeight 2, a and b fill column 0 top to bottom and c opens column 1.
         // LocationHint reads (column, row): a is (0,0), b is (0,1), c is (1,0).
         var grid = new GriddedNodeCollection("Array") { DefaultColumnHeight = 2 };
         var a = new NodeCollection("a");
         var b = new NodeCollection("b");
         var c = new NodeCollection("c");
         int moves = 0;
         grid.ItemMoved += (pc, pr, nc, nr) => moves++;

         grid.Add(a);
         grid.Add(b);
         grid.Add(c);

         Assert.That(grid.ColumnCount, Is.EqualTo(2));
         Assert.That(a.LocationHint, Is.EqualTo(new Point(0, 0)));
         Assert.That(b.LocationHint, Is.EqualTo(new Point(0, 1)));
         Assert.That(c.LocationHint, Is.EqualTo(new Point(1, 0)));
         Assert.That(grid.GetItemAtPosition(0, 1), Is.SameAs(b));

         grid.InsertColumn(0);
         Assert.That(c.LocationHint, Is.EqualTo(new Point(2, 0)), "columns right of an inserted one move right");

         // Removing c empties column 2, which is dropped, leaving two columns. The column inserted
         // at 0 is kept although empty and is reported by GetLocationsOfEmptyColumns.
         grid.Remove(c);
         Assert.That(grid.ColumnCount, Is.EqualTo(2), "a column left empty is removed");
         Assert.That(grid.GetKeysSortedByPosition(), Is.EqualTo(new[] { a.Key, b.Key }));
         Assert.That(grid.GetLocationsOfEmptyColumns(), Is.EqualTo(new ushort[] { 0 }));
      }

      [Test]
      public void GriddedNodeCollection_GridReadBackPutsItemsBackInTheirCells()
      {
         var grid = new GriddedNodeCollection("Rack");
         var a = new NodeCollection("a");
         var b = new NodeCollection("b");
         grid.Add(a);
         grid.Add(b);
         var xml = grid.ToXml();

         // The read-back grid keeps cells by key. bAgain carries b's key and lands in b's saved
         // cell (1,0), while cell (0,0) stays empty because nothing with a's key has been added.
         var read = new GriddedNodeCollection(string.Empty, grid.Key);
         read.FromXml(xml);
         var bAgain = new NodeCollection("b", b.Key);
         read.Add(bAgain);

         Assert.That(read.ColumnCount, Is.EqualTo(2));
         Assert.That(bAgain.LocationHint, Is.EqualTo(new Point(1, 0)));
         Assert.That(read.GetItemAtPosition(1, 0), Is.SameAs(bAgain));
         Assert.That(read.GetItemAtPosition(0, 0), Is.Null, "the first item's cell waits for it");
      }
   }
}
