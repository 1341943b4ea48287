/*
 * Streams one multipart form-data part: a header built once in the constructor, followed by the
 * bytes of the given stream. Read serves header bytes first and moves on to the stream within the
 * same call, and position counts both. Length adds the header and stream lengths, so the stream
 * must report a Length. Dispose closes the stream.
 */
using System;
using System.IO;
using System.Text;

namespace HTTP
{
	public class FormPart
	{
		private byte[] header;
		private Stream contents;
		private int position;

		public FormPart(string fieldName, string mimeType, string boundary, Stream contents, string fileName = null)
		{
			string extra = string.Empty;
			if (fileName != null)
				extra = "; filename=\"" + fileName + "\"";

			this.header = Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n" + "Content-Type: " + mimeType + "\r\n" + "Content-disposition: form-data; name=\"" + fieldName + "\"" + extra + "\r\n\r\n");

			this.contents = contents;
		}

		public long Length
		{ 
			get
			{
				return this.header.Length + this.contents.Length;
			}
		}

		public int Read(byte[] buffer, int offset, int size)
		{
			int bytesRead = 0;

			if (this.position < this.header.Length)
			{
				// Copies whichever is smaller, the header bytes still unsent or size; for example,
				// with 10 left and size 4, it copies 4 and returns early.
				int count = this.header.Length - this.position <= size ? this.header.Length - this.position : size;
				Array.Copy(this.header, this.position, buffer, offset, count);

				bytesRead += count;
				this.position += count;
			}

			if (bytesRead >= size)
				return bytesRead;

			int readCount = contents.Read(buffer, bytesRead + offset, size - bytesRead);
			bytesRead += readCount;
			this.position += readCount;

			return bytesRead;
		}		

		public void Dispose()
		{
			this.header = null;
			this.contents.Close();
		}
	}
}
