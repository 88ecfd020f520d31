/*
 * Decodes a hand-built protobuf Response with two groups, one of which carries a field the
 * contract does not define, and checks what each group holds. It then serializes the response
 * again and requires the input back byte for byte, which holds only if the unknown field is kept.
 */
using FreeApkDownloader.Market;
using ProtoBuf;
using System.IO;
using Xunit;

namespace FreeApkDownloader.Tests
{
    public class MarketTests
    {
        [Fact]
        public void ResponseWithSeveralGroupsAndUnknownFieldsDecodesAndKeepsThem()
        {
            byte[] wire =
            {
                0x0B, // group 1: getAssetResponse (9) holding one installasset group with blobUrl (6) "u"
                0x4A, 0x05, 0x0B, 0x32, 0x01, 0x75, 0x0C,
                0x9A, 0x06, 0x01, 0x78, // field 99 "x", unknown to the contract
                0x0C,
                0x0B, 0x12, 0x00, 0x0C, // group 2: an empty context (2)
            };
            Response response = Serializer.Deserialize<Response>(new MemoryStream(wire));
            Assert.Equal(2, response.Responsegroup.Count);
            Assert.Equal("u", Assert.Single(response.Responsegroup[0].getAssetResponse.installasset).blobUrl);
            Assert.NotNull(response.Responsegroup[1].Context);
            Assert.Null(response.Responsegroup[1].getAssetResponse);
            MemoryStream rewritten = new MemoryStream();
            Serializer.Serialize(rewritten, response);
            // A dropped or reordered field makes the two arrays differ.
            Assert.Equal(wire, rewritten.ToArray());
        }
    }
}
