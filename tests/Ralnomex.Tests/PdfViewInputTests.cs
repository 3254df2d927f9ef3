/*
 * Drives the view model's pointer input the way the QML view would. ViewerHost.ContentPoint turns
 * page points, with y measured from the page bottom, into content coordinates at the current
 * display zoom. The tests cover clicks in thumbnail mode, links, hover cursor shapes and text
 * selection. Click and PressAndHold return whether the point was handled. Scroll positions are
 * read from host.X and host.Y, which the host updates whenever the view model raises
 * scrollRequested.
 */
using System.Collections.Generic;
using Ralnomex.Pdf;
using Ralnomex.Pdf.View;
using Xunit;

namespace Ralnomex.Tests
{
    public class PdfViewInputTests
    {
        [Fact]
        public void ThumbnailMode_ClickOnAThumbnailOpensThatSpot()
        {
            using var host = new ViewerHost();
            var viewModel = host.ViewModel;
            viewModel.SwitchThumbnailMode(true);
            Assert.True(viewModel.IsThumbnailMode);
            // The mode reaches every page: thumbnails become visible and the full-size images are
            // hidden.
            Assert.True(viewModel.Pages[1].IsThumbnailMode);
            Assert.True(viewModel.Pages[1].Thumb.IsVisible);
            Assert.False(viewModel.Pages[0].Full.IsVisible);

            var thumb = viewModel.Pages[1].Thumb.DisplayRectangle;
            // Clicking the centre of page 2's thumbnail leaves thumbnail mode and makes page 2 the
            // current page; page numbers start at 1.
            Assert.True(viewModel.Click(thumb.X + thumb.Width / 2, thumb.Y + thumb.Height / 2));
            Assert.False(viewModel.IsThumbnailMode);
            Assert.Equal(2, viewModel.CurrentPage);
        }

        [Fact]
        public void ThumbnailClick_WhileZoomedIn_CentresTheSpotHorizontally()
        {
            using var host = new ViewerHost();
            var viewModel = host.ViewModel;
            // SmartZoom runs before thumbnail mode, so the click returns to the zoomed layout.
            viewModel.SmartZoom(0, 0);
            viewModel.SwitchThumbnailMode(true);
            var thumb = viewModel.Pages[0].Thumb.DisplayRectangle;
            viewModel.Click(thumb.X + thumb.Width / 2, thumb.Y + thumb.Height / 2);

            // The middle of the page lands in the middle of the viewport.
            var page = viewModel.Pages[0].Full.DisplayRectangle;
            // The expected scroll x is the page's left edge plus half its width, minus half the
            // viewport and the padding, so the page's middle sits at the viewport's middle.
            Assert.Equal(page.X - ViewerHost.Padding + page.Width / 2 - ViewerHost.Width / 2, host.X, 1);
        }

        [Fact]
        public void Links_WebAddressRaisesUrlClickedAndLinkScrollsToPageTwo()
        {
            using var host = new ViewerHost();
            var viewModel = host.ViewModel;
            var page = viewModel.Pages[0];
            var urls = new List<string>();
            viewModel.UrlClicked += (sender, e) => urls.Add(e.Url);

            // Page point (150, 693) is over the web address. Hovering there gives the hand cursor,
            // and clicking raises UrlClicked once with that URL.
            var (x, y) = ViewerHost.ContentPoint(page, 150, 693);
            viewModel.HoverChanged(x, y);
            Assert.Equal(PdfViewModel.CursorShapeEnum.PointingHandCursor, viewModel.CursorShape);
            Assert.True(viewModel.Click(x, y));
            Assert.Equal(new[] { "https://example.com/docs" }, urls);

            (x, y) = ViewerHost.ContentPoint(page, 100, 665);
            // Page point (100, 665) is over the internal link. The click scrolls so page 2's top
            // sits one padding below the viewport top.
            Assert.True(viewModel.Click(x, y));
            Assert.Equal(2, viewModel.CurrentPage);
            Assert.Equal(viewModel.Pages[1].Full.DisplayRectangle.Top - ViewerHost.Padding, host.Y);

            (x, y) = ViewerHost.ContentPoint(page, 500, 300);
            // A click on empty page area is not handled.
            Assert.False(viewModel.Click(x, y));
        }

        [Fact]
        public void HoverChanged_GivesTheCursorForWhatIsUnderThePointer()
        {
            using var host = new ViewerHost();
            var viewModel = host.ViewModel;
            var page = viewModel.Pages[0];
            // A TextSelect handler is attached first, as in the selection test, where PressAndHold
            // over text returns false until one exists.
            viewModel.TextSelect += (sender, e) => { };

            var (x, y) = ViewerHost.ContentPoint(page, 100, 725);
            viewModel.HoverChanged(x, y);
            Assert.Equal(PdfViewModel.CursorShapeEnum.IBeamCursor, viewModel.CursorShape);
            (x, y) = ViewerHost.ContentPoint(page, 310, 710);
            viewModel.HoverChanged(x, y);
            Assert.Equal(PdfViewModel.CursorShapeEnum.PointingHandCursor, viewModel.CursorShape);
            (x, y) = ViewerHost.ContentPoint(page, 500, 300);
            viewModel.HoverChanged(x, y);
            Assert.Equal(PdfViewModel.CursorShapeEnum.ArrowCursor, viewModel.CursorShape);

            // In Pen mode the cross cursor shows even over the empty area that gave the arrow
            // cursor just before.
            viewModel.SetAnnotationMode(PdfViewModel.AnnotationModeEnum.Pen);
            viewModel.HoverChanged(x, y);
            Assert.Equal(PdfViewModel.CursorShapeEnum.CrossCursor, viewModel.CursorShape);
        }

        [Fact]
        public void TextSelection_RaisesTextSelectWithTheSelectedText()
        {
            using var host = new ViewerHost();
            var viewModel = host.ViewModel;
            var page = viewModel.Pages[0];
            var selected = new List<string>();
            var (x, y) = ViewerHost.ContentPoint(page, 74, 725);
            // With no TextSelect subscriber, a press on text is not taken up.
            Assert.False(viewModel.PressAndHold(x, y));

            viewModel.TextSelect += (sender, e) => selected.Add(e.Text);
            Assert.True(viewModel.PressAndHold(x, y));
            (x, y) = ViewerHost.ContentPoint(page, 110, 725);
            // Dragging to x 110 draws a SelectTextDrawObject highlight on the page before the
            // release.
            viewModel.PositionChanged(x, y);
            Assert.Contains(page.DrawZone.DrawObjects, o => o is SelectTextDrawObject);
            viewModel.Released(x, y);
            // Releasing raises TextSelect once with the covered word.
            Assert.Equal(new[] { "Hello" }, selected);

            // Clearing removes the highlight, and the next release raises no further event, so the
            // list keeps one entry.
            viewModel.SelectTextClear();
            Assert.DoesNotContain(page.DrawZone.DrawObjects, o => o is SelectTextDrawObject);
            viewModel.Released(x, y);
            Assert.Single(selected);
        }
    }
}
