/*
 * Posts tiny JPEG photos as zhou, then checks the album and photo-detail view models and the image
 * request helper while signed in as lin. A photo's id is read from the end of its attachment link.
 * Albums are loaded with Initialize and awaited until they have photos or have turned out to have
 * no album.
 */
using System.Linq;
using System.Windows;
using SylaTia.Models;
using SylaTia.Utils;
using SylaTia.ViewModels;
using Xunit;

namespace SylaTia.Tests
{
    public class PhotoTests : ServerTest
    {
        private static ulong PhotoId(TimelineItem status)
        {
            // Takes the last path segment after dropping a trailing slash, so
            // ".../photos/photo/17/" gives 17.
            var href = status.Attachments[0].ExpandedHref.TrimEnd('/');
            return ulong.Parse(href.Substring(href.LastIndexOf('/') + 1));
        }

        private static PhotoAlbumViewModel Album(PhotoAlbumViewModel album)
        {
            album.Initialize(null);
            // Both outcomes end the wait: a found album fills Photos, and a missing one leaves
            // Album null.
            Eventually(() => !album.IsBusy && (album.Photos.Count > 0 || album.Album == null));
            return album;
        }

        [Fact]
        public void AnAlbumIsFoundByPhotoAndPagedByTwenty()
        {
            var zhou = TokenOf("zhou", "zhou123");
            var first = PostPhoto(zhou, "p1", Jpeg(10, 10));
            for (int i = 2; i <= 22; i++)
            {
                PostPhoto(zhou, "p" + i, Jpeg(10, 10));
            }
            SignIn("lin", "lin123");

            // With true, the id passed is a photo's id, unlike the album id passed to the second
            // view model below. The album found this way counts all 22 photos.
            var byPhoto = Album(new PhotoAlbumViewModel(PhotoId(first), true));
            Assert.Equal(Visibility.Visible, byPhoto.IsHeaderVisible);
            Assert.Equal(22, byPhoto.Album.Size);

            var album = Album(new PhotoAlbumViewModel(byPhoto.Album.Id.TUlong));
            // Album pages hold 20 photos. The first load shows 20 with the more button visible;
            // More brings the last 2 and hides the button, and all 22 ids are distinct.
            Assert.Equal(20, album.Photos.Count);
            Assert.Equal(Visibility.Visible, album.IsMoreButtonVisible);
            album.More();
            Eventually(() => !album.IsBusy && album.Photos.Count == 22);
            Assert.Equal(Visibility.Collapsed, album.IsMoreButtonVisible);
            Assert.Equal(22, album.Photos.Select(p => p.Id.TUlong).Distinct().Count());
        }

        [Fact]
        public void AMissingAlbumShowsNoHeader()
        {
            SignIn("lin", "lin123");

            // No album 4242 exists, so Album stays null and the header is hidden.
            var album = Album(new PhotoAlbumViewModel(4242));

            Assert.Null(album.Album);
            Assert.Equal(Visibility.Collapsed, album.IsHeaderVisible);
        }

        [Fact]
        public void APhotoKnowsItsNeighboursAndPosition()
        {
            var zhou = TokenOf("zhou", "zhou123");
            var ids = Enumerable.Range(1, 3).Select(i => PhotoId(PostPhoto(zhou, "p" + i, Jpeg(10, 10)))).ToArray();
            SignIn("lin", "lin123");
            var detail = new PhotoDetailViewModel();

            Run(done => detail.SetPhotoId(ids[1], done));

            Assert.Equal(ids[1], detail.CurrentPhoto.Id.TUlong);
            // Position counts from 1, so the middle of three photos is at 2. The order of the
            // neighbours is not fixed, so both pairs are sorted before comparing.
            Assert.Equal(2UL, detail.CurrentPhoto.Position);
            Assert.Equal(new[] { ids[0], ids[2] }.OrderBy(i => i), new[] { detail.CurrentPhoto.PreviousPhotoId, detail.CurrentPhoto.NextPhotoId }.OrderBy(i => i));
        }

        [Fact]
        public void AnUploadedImageComesBackAsABitmapAndAMissingOneAsAnError()
        {
            var jpeg = Jpeg(32, 16);
            var src = PostPhoto(TokenOf("zhou", "zhou123"), "img", jpeg).Attachments[0].Medias[0].Src;

            ResponseReceivedEventArgs found = null;
            // The uploaded image comes back byte for byte in the stub BitmapImage. The same path
            // with "404" appended fails with an Error and no bitmap.
            Run(done => HttpHelper.CreateHttpImageRequest(src).BeginRequest((s, e) => { found = e; done(); }));
            ResponseReceivedEventArgs missing = null;
            Run(done => HttpHelper.CreateHttpImageRequest(src + "404").BeginRequest((s, e) => { missing = e; done(); }));

            Assert.Equal(jpeg, ((ResponseReceivedImageEventArgs)found).BitmapImage.Bytes);
            Assert.NotNull(missing.Error);
            Assert.Null(((ResponseReceivedImageEventArgs)missing).BitmapImage);
        }
    }
}
