/*
 * Posts sayings, photos and comments through the new-status view models while signed in as lin.
 * The result is read back through lin's token or through the detail view model. Post returns the
 * server's Error, or null on success.
 */
using System.IO;
using System.Linq;
using SylaTia.Models;
using SylaTia.Utils;
using SylaTia.ViewModels;
using Xunit;

namespace SylaTia.Tests
{
    public class PostingTests : ServerTest
    {
        private static Error Post(NewStatusViewModel viewModel)
        {
            Error error = null;
            // By the time the callback has come, IsBusy must already be false.
            Run(done => viewModel.Post(e => { error = e; done(); }));
            Assert.False(viewModel.IsBusy);
            return error;
        }

        [Fact]
        public void ASayingWithAMentionIsPosted()
        {
            SignIn("lin", "lin123");
            var saying = new NewSayingViewModel { Text = "hello " };
            // AddMention appends "@zhou" to the text, so the post trims to "hello @zhou" and the
            // server records one mention of zhou.
            saying.AddMention(new InFollowing { Uid = "zhou", UserName = "周明" });

            Assert.Null(Post(saying));

            var status = Newest(TokenOf("lin", "lin123"));
            Assert.Equal("hello @zhou", status.Text.Trim());
            Assert.Equal("zhou", status.Entities.UserMentions.Single().Uid);
        }

        [Fact]
        public void APhotoSayingCarriesTheImage()
        {
            SignIn("lin", "lin123");
            var jpeg = Jpeg(640, 480);
            var photo = new MemoryStream(jpeg);
            photo.Seek(0, SeekOrigin.End); // NewSayingPage's BitmapImage.SetSource leaves the chosen photo read to its end
            var saying = new NewSayingViewModel { Text = "my photo", AttachmentFileStream = photo };

            // All the bytes must reach the server even though the stream sits at its end. The
            // status then has category photo, a raw size of 640 by 480 read from the JPEG header,
            // and an image equal to the posted bytes.
            Assert.Null(Post(saying));

            var status = Newest(TokenOf("lin", "lin123"));
            Assert.Equal("photo", status.Category);
            var media = status.Attachments.Single().Medias.Single();
            Assert.Equal(new[] { 640, 480 }, media.Sizes.Raw);
            Assert.EndsWith("/", status.Attachments[0].ExpandedHref);
            Assert.Contains("/photos/photo/", status.Attachments[0].ExpandedHref);
            ResponseReceivedEventArgs image = null;
            Run(done => HttpHelper.CreateHttpImageRequest(media.Src).BeginRequest((s, e) => { image = e; done(); }));
            Assert.Equal(jpeg, ((ResponseReceivedImageEventArgs)image).BitmapImage.Bytes);
        }

        [Fact]
        public void AnEmptySayingComesBackWithTheServersError()
        {
            SignIn("lin", "lin123");

            // An empty saying is still sent. The server's 400 comes back as the error, with a
            // non-empty message.
            var error = Post(new NewSayingViewModel());

            Assert.NotNull(error);
            Assert.False(string.IsNullOrEmpty(error.Message));
            Assert.Equal(400, error.Code);
        }

        [Fact]
        public void ACommentAndAReplyShowInThePack()
        {
            var zhou = TokenOf("zhou", "zhou123");
            Post(zhou, "comment here");
            var id = Newest(zhou).Id;
            SignIn("lin", "lin123");

            // A comment with no reply target posts its text as it is. The reply to zhou starts
            // with "@zhou ", so appending "thanks" gives "@zhou thanks".
            Assert.Null(Post(new NewCommentViewModel(id, null, null) { Text = "first" }));
            var reply = new NewCommentViewModel(id, "zhou", "周明");
            reply.Text += "thanks";
            Assert.Null(Post(reply));

            var detail = new TimelineDetailViewModel("", id);
            // Refreshing the detail view model loads the status pack, whose comments list oldest
            // first.
            detail.Refresh();
            Eventually(() => !detail.IsBusy);
            Assert.Equal(new[] { "first", "@zhou thanks" }, detail.StatusPack.Comments.Select(c => c.Text));
        }
    }
}
