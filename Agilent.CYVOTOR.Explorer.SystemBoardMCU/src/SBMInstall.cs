using System;
using System.IO;
using Agilent.IxbeTro.Utility;

namespace Agilent.CYVOTOR.Explorer.SystemBoardMCU
{
	/// <summary>
	/// SBMInstall.
	/// </summary>
	public class SBMInstall
	{
		SBMdriver m_SBMDriver;

		public Int16 m_CRC;
		public Int16 m_Length;
		public Int16 m_MainVersion;
		public Int16 m_BootVersion;
		public Int16 m_FileCS;
		public Int16 m_FileSize;
		public Int16 m_FileVersion;
		public bool	m_FileValid;
		private SBMStorage m_Storage;
		private string m_File;

		/// <summary>
		/// Reads the installed main and boot headers from the board; each header starts with CRC,
		/// length and version as little-endian Int16 values.
		/// </summary>
		public SBMInstall(SBMdriver sbm)
		{
			m_SBMDriver = sbm;

			m_Storage = new SBMStorage(sbm, StorageTypes.PROGRAM);
			if (m_Storage.LoadStorageInfo(0,0))
			{
				byte[] buff = new byte[16];
				MemoryStream strm= new MemoryStream(buff);
				BinaryWriter writer = new BinaryWriter(strm);

				// Only the first 16 bytes are fetched; the three header fields use the first 6.
				if (m_Storage.ReadStorage(writer, 0, (short)buff.Length, null))
				{
					BinaryReader reader = new BinaryReader(strm);
					// The writer left the shared stream at its end, so rewind before reading the
					// header back.
					reader.BaseStream.Position = 0;
					m_CRC				= reader.ReadInt16();
					m_Length			= reader.ReadInt16();
					m_MainVersion		= reader.ReadInt16();
					reader.Close();
				}
				writer.Close();
				strm.Close();
			}
			else	// no valid main image
			{
				// Leaving the main storage null makes ReadMainInfo find any file invalid, so a
				// board with no valid main image cannot be flashed through this path.
				m_Storage = null;
			}

			// and boot
			SBMStorage bootStorage = new SBMStorage(sbm, StorageTypes.BOOT);

			if (bootStorage.LoadStorageInfo(0, 0))	// valid?
			{
				byte[] buff = new byte[16];
				MemoryStream strm = new MemoryStream(buff);
				BinaryWriter writer = new BinaryWriter(strm);

				if (bootStorage.ReadStorage(writer, 0, (short)buff.Length,null))
				{
					BinaryReader reader = new BinaryReader(strm);
					reader.BaseStream.Position = 0;
					Int16 crc = reader.ReadInt16();
					Int16 length = reader.ReadInt16();
					m_BootVersion = reader.ReadInt16();
					reader.Close();
				}
				writer.Close();
				strm.Close();
			}
		}

		/// <summary>
		/// Returns true only when an update was attempted and Install succeeded; the out versions
		/// stay 0 when the file is missing or invalid.
		/// </summary>
		public static bool UpdateMain(SBMdriver sbm, string updateFile, out int bootVersion, out int mainVersion)
		{
			SBMInstall install = new SBMInstall(sbm);
			mainVersion = 0;
			bootVersion = 0;
			if (install.ReadMainInfo(updateFile))
			{
				mainVersion = install.m_MainVersion;
				bootVersion = install.m_BootVersion;
				if (install.IsUpdateRequired() == true)
				{
					// Versions are stored as integers times 100, so 110 is shown as 1.10 in the
					// message below.
					if (install.m_MainVersion < 110)
					{
						DPrint.Print(0, "SBM flash not updated. Requires version 1.10 or higher but found :" + install.m_MainVersion);
						return false;
					}

					SplashScreen.Description		= "DO NOT POWER DOWN";
					SplashScreen.Url				= "Updating Hardware [SBM]";
					SplashScreen.AppendLogWindow("DO NOT POWER DOWN");
					SplashScreen.AppendLogWindow("Updating Hardware [SBM]");
					SplashScreen.StatusMsg			= "Updating Hardware [SBM]: "+install.m_MainVersion + " -> " + install.m_FileVersion;
					SplashScreen.ProgressBarValue	= 0;
					SplashScreen.ProgressBarAuto(0, 0, 0);
					bool ret = install.Install(new SBMStorage.StorageProgressDelegate(ProgressUpdate));
					SplashScreen.Description      = "";
					SplashScreen.Url              = "";
					SplashScreen.AppendLogWindow("Done.");
					SplashScreen.StatusMsg        = "";
					SplashScreen.ProgressBarAuto(60, 10, 100);

					DPrint.Print(0, "SBM flash update {0}\n ", ret ? "OK" : "** FAILED **");

					// since we were already in bot mode at the time of the update, we need to reset the MCU first
					// restart the SBM messaging layer.  Since we get an immediate reply we cannot expect a reply from the query
					// so we'll just send.
					System.Threading.Thread.Sleep(2000);
					sbm.SendQuery(SBM_MESSAGE.MCUVERSION);			// we expect no reusults from the send

					// now that we are in program mode do a settle and send all
					System.Threading.Thread.Sleep(50);	// let the messages flush
					sbm.SendAction(SBM_ACTIONS.DO_AND_SEND_ALL, true);	// zero anything back

					return ret;
				}
				else
				{
					DPrint.Print(0,"No Update Required. SBM Version={0}\n", mainVersion);
				}
			}
			return false;
		}

		/// <summary>
		/// Scales bytes done to a percentage, e.g. 512 of 2048 gives 25; the multiply comes first
		/// so integer division does not round it to 0.
		/// </summary>
		static public void ProgressUpdate(SBMStorage.StorageProgressReport report)
		{
			SplashScreen.ProgressBarValue = report.Done * 100 / report.Total;
		}

		/// <summary>
		/// Sets m_FileValid and returns it; the file is valid only if it fits the program section,
		/// its header length equals the file length and the CRC from byte 2 on matches the header
		/// CRC.
		/// </summary>
		public bool ReadMainInfo(string mainFile)
		{
			m_File = mainFile;

			FileStream strm = null;
			BinaryReader reader = null;

			// file present?
			if (!File.Exists(mainFile))
			{
				m_FileValid = false;
				return m_FileValid;
			}

			// open file
			strm = File.Open(mainFile, FileMode.Open, FileAccess.Read);

			// file size?
			if (m_Storage == null || strm.Length > m_Storage.m_SectionSize || strm.Length < 6)
			{
				strm.Close();
				m_FileValid = false;
				return m_FileValid;
			}

			// read the header
			reader = new BinaryReader(strm);
			m_FileCS		= reader.ReadInt16();
			m_FileSize		= reader.ReadInt16();
			m_FileVersion	= reader.ReadInt16();

			// check the header against the file
			if (m_FileSize != strm.Length)
			{
				strm.Close();
				m_FileValid = false;
				return m_FileValid;
			}
			strm.Close();
			reader.Close();

			// compute the crc
			Int16 crc = SBMdriver.Crc16(m_File, 2, 0);

			m_FileValid = crc == m_FileCS;

			return m_FileValid;
		}

		public bool IsUpdateRequired()
		{
			// An invalid file always counts as needing an update, but Install then refuses it and
			// returns false.
			return (m_FileValid == false || m_FileCS != m_CRC || m_FileSize != m_Length || m_FileVersion != m_MainVersion);
		}



		public bool Install(SBMStorage.StorageProgressDelegate reporter)
		{
			// is there a valid file to load ?
			if (m_FileValid)
			{
				// reset into boot mode
				m_SBMDriver.SendAction(SBM_ACTIONS.OPERATE_IN_BOOT_MODE, true);
				System.Threading.Thread.Sleep(1000);
				// setup a stream to write
				FileStream strm = File.Open(m_File, FileMode.Open, FileAccess.Read);
				Int16 writelen = (Int16)strm.Length;
				BinaryReader reader = new BinaryReader(strm);

				// write it
				bool ret = m_Storage.WriteStorage(reader, 0, writelen, reporter);

				// cleanup
				reader.Close();
				strm.Close();

				if (ret == false)
					return false;
				
				// validate the crc
				// compute the crc
				Int16 crc = SBMdriver.Crc16(m_File, 0, 0);

				// now load it and check the crc
				if (m_Storage.LoadStorageInfo(0, writelen))
				{
					if (m_Storage.m_SectionCRC != crc)
					{
						return false;
					}
				}
				else
				{
					return false;
				}
				// back to program mode
				m_SBMDriver.SendAction(SBM_ACTIONS.OPERATE_IN_PROGRAM_MODE, true);

				return true;
			}
			return false;
		}
	}
}
