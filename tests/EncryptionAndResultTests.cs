using System;
using System.Collections.Generic;
using Architecture.Result;
using Xunit;

namespace Architecture.Tests
{
    public class EncryptionAndResultTests
    {
        private const string Key = "0123456789abcdef0123456789abcdef";

        [Fact]
        public void EncryptThenDecryptGivesTheTextBack()
        {
            var salt = Encryption.GenerateIV();
            var cipher = Encryption.Encrypt("feedback: ünïcode ok", Key, salt);

            Assert.NotEqual("feedback: ünïcode ok", cipher);
            Assert.Equal("feedback: ünïcode ok", Encryption.Decrypt(cipher, Key, salt));
        }

        [Fact]
        public void ShortKeyOrBadSaltIsRefused()
        {
            var salt = Encryption.GenerateIV();
            Assert.False(Encryption.IsValidAESKey("short"));
            Assert.False(Encryption.IsValidAESSalt("not base64!"));
            Assert.False(Encryption.IsValidAESSalt(Convert.ToBase64String(new byte[8])));
            Assert.Throws<Exception>(() => Encryption.Encrypt("x", "short", salt));
            Assert.Throws<Exception>(() => Encryption.Decrypt("x", Key, "AAAA"));
        }

        [Fact]
        public void OkResultGivesDataAndErrorResultRefusesIt()
        {
            Result.Result<int> ok = new OKResult<int>(7);
            Result.Result<int> error = new ErrorResult<int>("failed", "inner");

            Assert.True(ok.Success);
            Assert.Equal(7, ok.Data);
            Assert.True(error.Failure);
            Assert.Throws<Exception>(() => error.Data);
            Assert.True(new OKResult().Success);
        }

        [Fact]
        public void ToErrorJoinsInnerMessageWithChildMessages()
        {
            var errors = new List<BlockedError> { new BlockedError("a"), new BlockedError("b") };
            var result = new BlockedErrorResult("blocked", "x", errors);
            var typed = new ErrorResult<string>("typed", "y", new List<Error> { new NullBaseError("n"), new InDelayError("d") });

            Assert.Equal("blocked", result.ToError().Message);
            Assert.Equal("xab", result.ToError().InnerMessage);
            Assert.Equal("ynd", typed.ToError().InnerMessage);
        }

        [Fact]
        public void EitherMatchesOnlyThePresentSide()
        {
            Either<int, string> left = 3;
            Either<int, string> right = "r";

            Assert.Equal("L3", left.Match(l => "L" + l, r => "R" + r));
            Assert.Equal("Rr", right.Match(l => "L" + l, r => "R" + r));
        }

        [Fact]
        public void StatusResolverIsBlockedByAnyEntryButListsOnlyBlockedReasons()
        {
            var resolver = new StatusResolver();
            Assert.False(resolver.IsBlocked);

            resolver.Add(new StatusObject("busy", this));
            Assert.True(resolver.IsBlocked);
            Assert.Equal("", resolver.BlockedReasonsToString());

            resolver.Add(new BlockedStatus("stunned", this));
            Assert.Equal("stunned" + Environment.NewLine, resolver.BlockedReasonsToString());
        }
    }
}
