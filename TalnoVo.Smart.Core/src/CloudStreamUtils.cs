/*
 * Packs several streams into one in-memory buffer and records each one's length, so the buffer can
 * later be cut back into separate streams in the same order. JoinStreams copies every source from
 * its start and records a zero length for null entries. SplitStream reads those lengths in
 * sequence from the joined stream's current position through CopyFromStream, which leaves each
 * piece rewound.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TalnoVo.Smart.Core
{
	public static class CloudStreamUtils
	{
		//Merging multiple streams into one Stream		
		public static void JoinStreams(IEnumerable<Stream> aStreams, out MemoryStream aJoinedStream, out long[] aStreamLengths)
		{
			Stream[] streams = aStreams as Stream[] ?? aStreams.ToArray();

			// Capacity is the sum of all lengths, with null streams counting as zero, so the
			// buffer need not grow while copying.
			aJoinedStream = new MemoryStream((int)streams.Sum(s => s?.Length ?? 0));
			aStreamLengths = new long[streams.Count()];

			for(int i = 0;i < streams.Length;i++)
			{
				Stream curStream = streams[i];
				if(curStream != null)
				{
					curStream.Position = 0;
					curStream.CopyTo(aJoinedStream);
					aStreamLengths[i] = curStream.Length;
				}
				else aStreamLengths[i] = 0;
			}
			// Rewound so the result can be handed straight to SplitStream.
			aJoinedStream.Position = 0;
		}

		//Splitting merged stream
		public static Stream[] SplitStream(Stream aJoinedStream, long[] aStreamLengths)
		{
			Stream[] retVal = new Stream[aStreamLengths.Length];

			for(int i = 0;i < aStreamLengths.Length;i++)
			{
				retVal[i] = new MemoryStream();
				CopyFromStream(aJoinedStream, retVal[i], aStreamLengths[i]);
			}
			return retVal;
		}

		static public void CopyFromStream(Stream aSrcStream, Stream aDstStream, long aLength)
		{
			long totalBytesRead = 0;
			const int bufferSize = 65536;
			byte[] buffer = new byte[bufferSize];
			// Stops once aLength bytes are copied or Read returns 0 at the end of the source; for
			// example, aLength 100000 reads 65536 and then 34464.
			for(
				int bytesRead = int.MaxValue;
				totalBytesRead < aLength && bytesRead != 0;
				totalBytesRead += bytesRead)
			{
				int bytesToDo = (int)Math.Min(bufferSize, (aLength - totalBytesRead));

				bytesRead = aSrcStream.Read(buffer, 0, bytesToDo);
				aDstStream.Write(buffer, 0, bytesRead);
			}
			aDstStream.Position = 0;
		}

		static public MemoryStream CopyStream(Stream aSrcStream)
		{
			MemoryStream retVal = new MemoryStream();

			if(aSrcStream != null) aSrcStream.CopyTo(retVal);
			retVal.Position = 0;
			return retVal;
		}
	}
}
