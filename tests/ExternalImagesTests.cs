// External images fetched from local/img/ beside the page and applied.
using System.IO;
using System.IO.Compression;
using UnityEngine;
using Xunit;

public class ExternalImagesTests
{
    // A small real PNG of the given size, all pixels opaque grey.
    static byte[] Png(int width, int height)
    {
        // Raw scanlines: each row starts with filter byte 0 followed by three bytes per pixel, so
        // a 12 by 6 image gives 6 rows of 37 bytes each.
        MemoryStream raw = new MemoryStream();
        for (int y = 0; y < height; y++) { raw.WriteByte(0); for (int x = 0; x < width * 3; x++) raw.WriteByte(128); }
        MemoryStream packed = new MemoryStream();
        // Passing true leaves packed open after the zlib stream is disposed, and disposing is what
        // flushes the last compressed bytes into it.
        using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true)) raw.WriteTo(z);
        MemoryStream png = new MemoryStream();
        // The standard PNG file signature comes first.
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        // Width and height are big-endian 32-bit values, but only their lowest byte is filled in,
        // so this only covers sizes up to 255; then bit depth 8, colour type 2 (RGB) and no
        // interlace.
        Chunk(png, "IHDR", new byte[] { 0, 0, 0, (byte)width, 0, 0, 0, (byte)height, 8, 2, 0, 0, 0 });
        Chunk(png, "IDAT", packed.ToArray());
        Chunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }
    static void Chunk(Stream s, string type, byte[] data)
    {
        byte[] head = System.Text.Encoding.ASCII.GetBytes(type);
        // The chunk length is written as four big-endian bytes and counts only the data, not the
        // type or the checksum.
        s.Write(new[] { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length });
        s.Write(head); s.Write(data);
        // CRC-32 over the type and data bytes, bit by bit with the reflected polynomial
        // 0xEDB88320, started from all ones and inverted at the end, as PNG chunks require.
        uint crc = 0xFFFFFFFF;
        foreach (byte b in System.Linq.Enumerable.Concat(head, data))
        {
            crc ^= b;
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
        }
        crc = ~crc;
        s.Write(new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc });
    }

    [Fact]
    public void ListedImagesAreFetchedThenApplied()
    {
        Host.Reset();
        // A fresh directory under the temp path for each run, served as the page root through
        // Support.webRoot so images resolve to local/img/ inside it.
        string page = Path.Combine(Path.GetTempPath(), "page-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(page, "local", "img"));
        File.WriteAllBytes(Path.Combine(page, "local", "img", "logo.png"), Png(12, 6));
        File.WriteAllBytes(Path.Combine(page, "local", "img", "skin.png"), Png(8, 4));
        Host.SetStatic(typeof(Support), "webRoot", new System.Uri(page + "/").AbsoluteUri);
        // The identifiers get a fresh suffix, so each run asks for images under names it has not
        // used before.
        string logo = "logo" + System.Guid.NewGuid().ToString("N"), skin = "skin" + System.Guid.NewGuid().ToString("N");
        try
        {
            Material material = new Material("Planet") ;
            GUITexture screen = null;
            Element2D element = null;
            Engine.Compose(() =>
            {
                Host.Master();
                element = Scenes.Element2D(null, "SPLASH", new Rect(0, 0, 100, 50), "");
                ExternalImages images = new GameObject("Images").AddComponent<ExternalImages>();
                images.imagesToLoad.Add(new ExternalImages.Image { identifier = logo, fileName = "logo.png", type = ExternalImages.ImageType.GUI });
                images.imagesToLoad.Add(new ExternalImages.Image { identifier = skin, fileName = "skin.png", type = ExternalImages.ImageType.Normal });
                // This file is never written, so its download fails; the failure is logged with
                // the full URL and loading still finishes.
                images.imagesToLoad.Add(new ExternalImages.Image { identifier = "missing", fileName = "missing.png" });
                new GameObject("Splash").AddComponent<SetElement2DImage>().replacements.Add(new SetElement2DImage.Element { imageId = logo, element2D = element });
                GameObject t = new GameObject("Screen");
                screen = t.AddComponent<GUITexture>();
                t.AddComponent<SetGUITextureExternal>().id = logo;
                new GameObject("Skin").AddComponent<SetMaterialTextureExternal>().replacements.Add(new SetMaterialTextureExternal.ExternalTexture { id = skin, material = material, texture = "_MainTex" });
            });
            Engine.Step();
            // After one frame nothing is applied yet; images only reach the targets after loading
            // has finished.
            Assert.Null(element.content.image);
            Assert.True(Engine.RunUntil(() => ExternalImages.loadingFinished, 30));
            // Two more frames let the setter components apply the loaded textures.
            Engine.Run(2);
            Assert.Equal(12, element.content.image.width);
            // The Element2D and the GUITexture both name the logo identifier, so they receive the
            // very same texture object.
            Assert.Same(element.content.image, screen.texture);
            // The GUI image is expected to have a single mip level.
            Assert.Equal(1, ((Texture2D)screen.texture).mipmapCount);
            // skin.png is 8 by 4, so a height of 4 shows it reached the material's _MainTex.
            Assert.Equal(4, material.mainTexture.height);
            Assert.True(Host.Logged("Error downloading image from: " + new System.Uri(page + "/").AbsoluteUri + "local/img/missing.png"));
        }
        finally
        {
            // Done in finally so later tests see an empty web root, and the temp directory goes
            // away even when an assert fails.
            Host.SetStatic(typeof(Support), "webRoot", "");
            Directory.Delete(page, true);
        }
    }
}
