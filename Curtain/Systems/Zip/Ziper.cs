/*
 * Wraps the project's BinaryFormatter and the framework's Deflate and GZip streams into static
 * helpers that compress objects, byte arrays and streams, and reverse them. Each format has a
 * matching set of overloads. Byte-array and stream inputs lead into a stream-to-stream core, and
 * MemoryStream buffers turn the result into a byte array. Object overloads serialize before
 * compressing, and UnzipObject overloads decompress and then deserialize. Null or empty inputs
 * yield null or do nothing.
 */
using System;
using System.IO;
using System.IO.Compression;
using Curtain.Systems.Serialization;

namespace Curtain.Systems.Zip
{
    /// <summary>
    /// Zip序列化辅助类
    /// </summary>
    public static class Ziper
    {
        /// <summary>
        /// Returns the serializer's bytes unchanged; ZipByGZipStream(object) uses this overload to
        /// get its input.
        /// </summary>
        public static byte[] Serialize(object value)
        {
            return BinaryFormatter.Serialize(value);
        }

        /// <summary>
        /// Writes the serialized form straight into the given stream, which lets
        /// ZipByDeflateStream(object) serialize into the compressor without an intermediate array.
        /// </summary>
        public static void Serialize(Stream stream, object value)
        {
            BinaryFormatter.Serialize(stream, value);
        }

        public static object Deserialize(byte[] bytes)
        {
            return BinaryFormatter.Deserialize<object>(bytes);
        }

        /// <summary>
        /// Reads from the stream's current position; the UnzipObject methods pass a decompressing
        /// stream here, so the deserializer receives decompressed bytes.
        /// </summary>
        public static object Deserialize(Stream stream)
        {
            return BinaryFormatter.Deserialize<object>(stream);
        }

        /// <summary>
        /// 对象序列化为DeflateStream数据流，并返回字节数组
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static byte[] ZipByDeflateStream(object value)
        {
            if (value == null) {
                return null;
            }
            using (var stream = new MemoryStream()) {
                // leaveOpen is true so disposing the compressor, which writes its final block,
                // leaves the MemoryStream open.
                using (var zipStream = new DeflateStream(stream, CompressionMode.Compress, true)) {
                    Serialize(zipStream, value);
                }
                // Must run after the inner using block ends, because the tail of the compressed
                // data is only written when the DeflateStream is disposed.
                return stream.ToArray();
            }
        }

        /// <summary>
        /// 二进制数据通过DeflateStream数据流压缩，并返回字节数组
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static byte[] ZipByDeflateStream(byte[] bytes)
        {
            // An empty array returns null, not a compressed empty payload, so zipping and then
            // unzipping an empty array gives null.
            if (bytes == null || bytes.Length == 0) {
                return null;
            }
            using (var stream = new MemoryStream()) {
                using (var zipStream = new DeflateStream(stream, CompressionMode.Compress, true)) {
                    zipStream.Write(bytes, 0, bytes.Length);
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// 通过DeflateStream数据流压缩输入的数据流，并返回字节数组
        /// </summary>
        /// <param name="inStream"></param>
        /// <returns></returns>
        public static byte[] ZipByDeflateStream(Stream inStream)
        {
            // Unlike the byte-array overload, an empty stream is not rejected and still produces
            // compressed output for zero bytes.
            if (inStream == null) {
                return null;
            }
            using (var stream = new MemoryStream()) {
                ZipByDeflateStream(inStream, stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// 通过DeflateStream数据流压缩数据流，并将输出压缩后的字节流到输出数据流中
        /// </summary>
        /// <param name="inStream">输入数据流</param>
        /// <param name="outStream">输出数据流</param>
        public static void ZipByDeflateStream(Stream inStream, Stream outStream)
        {
            // Returns silently when either stream is null, so callers get no signal that nothing
            // was written.
            if (inStream == null || outStream == null) {
                return;
            }
            // leaveOpen true keeps outStream open for the caller after the compressor is disposed.
            using (var zipStream = new DeflateStream(outStream, CompressionMode.Compress, true)) {
                // Copies from inStream's current position to its end; a stream already read to the
                // end compresses as empty input.
                inStream.CopyTo(zipStream);
            }
        }

        /// <summary>
        /// 字节数组通过DeflateStream数据流解压，并返回对象
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static object UnzipObjectByDeflateStream(byte[] data)
        {
            if (data == null || data.Length == 0) {
                return null;
            }
            using (MemoryStream stream = new MemoryStream(data)) {
                using (var zipStream = new DeflateStream(stream, CompressionMode.Decompress, true)) {
                    // Returning inside both using blocks still disposes the streams after
                    // Deserialize finishes reading.
                    return Deserialize(zipStream);
                }
            }
        }


        /// <summary>
        /// 字节数组通过DeflateStream数据流解压，并返回字节数组
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] UnzipByDeflateStream(byte[] data)
        {
            // Expects raw Deflate data such as ZipByDeflateStream produces; output from
            // ZipByGZipStream is a different format.
            if (data == null || data.Length == 0) {
                return null;
            }
            using (MemoryStream stream = new MemoryStream()) {
                UnzipByDeflateStream(data, stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// 字节数组通过DeflateStream数据流解压，并输出到输出流中
        /// </summary>
        /// <param name="data"></param>
        /// <param name="outStream"></param>
        public static void UnzipByDeflateStream(byte[] data, Stream outStream)
        {
            if (data == null || data.Length == 0 || outStream == null) {
                return;
            }
            using (MemoryStream stream = new MemoryStream(data)) {
                using (var zipStream = new DeflateStream(stream, CompressionMode.Decompress, true)) {
                    // Decompressed bytes go in at outStream's current position, and outStream is
                    // neither reset nor closed.
                    zipStream.CopyTo(outStream);
                }
            }
        }

        /// <summary>
        /// 字节数组通过DeflateStream数据流解压，并输出到输出数据流中
        /// </summary>
        /// <param name="inStream"></param>
        /// <param name="outStream"></param>
        public static void UnzipByDeflateStream(Stream inStream, Stream outStream)
        {
            // Compressed input is read from inStream's current position, so it must be positioned
            // at the start of the Deflate data.
            if (inStream == null || outStream == null) {
                return;
            }
            // leaveOpen true leaves inStream open for the caller once decompression ends.
            using (var zipStream = new DeflateStream(inStream, CompressionMode.Decompress, true)) {
                zipStream.CopyTo(outStream);
            }
        }


        /// <summary>
        /// 对象序列化为GZipStream数据流，并返回字节数组
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static byte[] ZipByGZipStream(object value)
        {
            // Unlike the Deflate version, which serializes into the compressor, the object is
            // serialized to an array first and compressed from that.
            if (value == null) {
                return null;
            }
            // Serialize returns byte[], so this calls the byte-array overload; if serialization
            // produced no bytes, that overload returns null.
            return ZipByGZipStream(Serialize(value));
        }

        /// <summary>
        /// 二进制数据通过GZipStream数据流压缩，并返回字节数组
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static byte[] ZipByGZipStream(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0) {
                return null;
            }
            using (var stream = new MemoryStream()) {
                // GZipStream adds a GZip header and trailer around the compressed data, so the
                // UnzipByDeflateStream methods cannot read this output.
                using (var zipStream = new GZipStream(stream, CompressionMode.Compress, true)) {
                    zipStream.Write(bytes, 0, bytes.Length);
                }
                // Read only after the GZipStream is disposed so the final block and trailer are in
                // the buffer.
                return stream.ToArray();
            }
        }

        /// <summary>
        /// 通过GZipStream数据流压缩输入的数据流，并返回字节数组
        /// </summary>
        /// <param name="inStream"></param>
        /// <returns></returns>
        public static byte[] ZipByGZipStream(Stream inStream)
        {
            if (inStream == null) {
                return null;
            }
            using (var stream = new MemoryStream()) {
                ZipByGZipStream(inStream, stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// 通过GZipStream数据流压缩数据流，并将输出压缩后的字节流到输出数据流中
        /// </summary>
        /// <param name="inStream">输入数据流</param>
        /// <param name="outStream">输出数据流</param>
        public static void ZipByGZipStream(Stream inStream, Stream outStream)
        {
            if (inStream == null || outStream == null) {
                return;
            }
            // leaveOpen true keeps outStream open after the trailer is written on dispose.
            using (var zipStream = new GZipStream(outStream, CompressionMode.Compress, true)) {
                inStream.CopyTo(zipStream);
            }
        }

        /// <summary>
        /// 字节数组通过GZipStream数据流解压，并返回对象
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static object UnzipObjectByGZipStream(byte[] data)
        {
            if (data == null || data.Length == 0) {
                return null;
            }
            using (MemoryStream stream = new MemoryStream(data)) {
                using (var zipStream = new GZipStream(stream, CompressionMode.Decompress, true)) {
                    // The deserializer reads from the decompressing stream, so the GZip data is
                    // never expanded into a separate array first.
                    return Deserialize(zipStream);
                }
            }
        }


        /// <summary>
        /// 字节数组通过GZipStream数据流解压，并返回字节数组
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] UnzipByGZipStream(byte[] data)
        {
            if (data == null || data.Length == 0) {
                return null;
            }
            using (MemoryStream stream = new MemoryStream()) {
                UnzipByGZipStream(data, stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// 字节数组通过GZipStream数据流解压，并输出到输出流中
        /// </summary>
        /// <param name="data"></param>
        /// <param name="outStream"></param>
        public static void UnzipByGZipStream(byte[] data, Stream outStream)
        {
            if (data == null || data.Length == 0 || outStream == null) {
                return;
            }
            using (MemoryStream stream = new MemoryStream(data)) {
                using (var zipStream = new GZipStream(stream, CompressionMode.Decompress, true)) {
                    // Decompressed bytes go in at outStream's current position, and outStream
                    // stays open.
                    zipStream.CopyTo(outStream);
                }
            }
        }

        /// <summary>
        /// 字节数组通过GZipStream数据流解压，并输出到输出数据流中
        /// </summary>
        /// <param name="inStream"></param>
        /// <param name="outStream"></param>
        public static void UnzipByGZipStream(Stream inStream, Stream outStream)
        {
            if (inStream == null || outStream == null) {
                return;
            }
            // Reads GZip data from inStream's current position and leaves inStream open
            // afterwards.
            using (var zipStream = new GZipStream(inStream, CompressionMode.Decompress, true)) {
                zipStream.CopyTo(outStream);
            }
        }
    }
}
