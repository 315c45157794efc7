/*
 * Replays recorded responses instead of calling a service. A request is serialized and compared
 * byte for byte with the *.request files in RelativePath, and the .response file with the same
 * base name is opened and wrapped in a ResultReader. RelativePath must be set before CreateSession
 * because it is the search directory, and Client is passed into every reader.
 */
using System;
using System.IO;
using System.Linq;
using Zennetia.SyraLor;

namespace Support
{
	class MockServiceClient : IServiceClientHost
	{
		private string relativePath;

		public MockServiceClient() {}

		public string RelativePath
		{
			get { return relativePath; }
			// Stored as a full path, so a relative value is resolved against the current directory
			// at the moment of assignment.
			set { relativePath = Path.GetFullPath(value); }
		}

		private CalculationDispatcher client;
		public CalculationDispatcher Client
		{
			get { return client; }
			set { client = value; }
		}

		public static string FindMockResponseFile(string directory, string extension, byte[] requestBytes)
		{
			// Only the top directory is searched, and the first match in Directory.GetFiles order
			// wins; that order is not guaranteed to be sorted.
			var requestFiles = Directory.GetFiles(directory, "*.request", SearchOption.TopDirectoryOnly);
			foreach (var file in requestFiles)
			{
				var fileBytes = File.ReadAllBytes(file);
				if (ArrayUtils.AreEqual(fileBytes, requestBytes))
					return Path.Combine(directory, Path.GetFileNameWithoutExtension(file) + "." + extension);
			}

			// Reached when no .request file has exactly the serialized bytes.
			throw new FileNotFoundException("No mock request found");
		}

		public ResultReader CreateSession(TimeSpan timeout, ApiRequest request)
		{
			try
			{
				var requestBytes = new byte[0];
				using (var stream = new MemoryStream())
				{
					request.Save(stream);
					requestBytes = stream.ToArray();
				}

				var responseFile = FindMockResponseFile(RelativePath, "response", requestBytes);

				var fileStream = new FileStream(responseFile, FileMode.Open, FileAccess.Read);

				var reader = new BinaryReader(fileStream);
				// Skips a leading 4-byte integer and discards it, so the ResultReader starts
				// reading at byte 4 of the file.
				reader.ReadInt32();
				return new ResultReader(fileStream, Client, PlaybackState.Stopped, SwitchState.Off, new Action[0]);
			}
			catch (FileNotFoundException err)
			{
				throw err;
			}
		}
	}
}
