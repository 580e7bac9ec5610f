/*
 * Reads and writes one storage section of the system board MCU through SBMdriver's request
 * messages and response events, splitting transfers into sectors and each sector into messages of
 * at most 16 bytes. Each request method subscribes a handler, sends a request, blocks on an
 * AutoResetEvent with a timeout, unsubscribes, and then checks the reply's storage ID, offset and
 * length before using it. The handlers keep only the first reply after the waiting method has
 * cleared the matching response field. Sector geometry from LoadStorageInfo must be loaded before
 * ReadStorage or WriteStorage do anything, and m_Retries and m_Timeouts accumulate across all
 * calls.
 */
using System;
using System.Threading;
using System.IO;
using Agilent.IxbeTro.Utility;

namespace Agilent.CYVOTOR.Explorer.SystemBoardMCU
{
	public class SBMStorage
	{
		/// <summary>
		/// Passed to the reporter after each chunk: Done counts the bytes moved so far, and Total
		/// is the requested length.
		/// </summary>
		public class StorageProgressReport
		{
			public int Done { get; set; }
			public int Total { get; private set; }

			public StorageProgressReport(int len)
			{
				Total = len;
			}
		}

		public delegate void StorageProgressDelegate(StorageProgressReport report);

		// friends
		public Int16 m_SectionSize;
		/// <summary>
		/// Geometry from the last matching storage-info reply; these stay zero until
		/// LoadStorageInfo succeeds.
		/// </summary>
		public Int16 m_SectorSize;
		public Int16 m_Sectors;
		public Int16 m_SectionCRC;

		private StorageTypes m_SectionType;

		private SBMdriver m_SBMdriver;

		/// <summary>
		/// Each event is set by its handler when a reply arrives. m_WriteDoneEvent serves both the
		/// write echoes and the CRC info reply in WriteSector, so those two waits must not overlap.
		/// </summary>
		private AutoResetEvent m_ReadDoneEvent;
		private AutoResetEvent m_InfoDoneEvent;
		private AutoResetEvent m_WriteDoneEvent;

		/// <summary>
		/// Running totals for the object's lifetime: m_Retries counts failed attempts and
		/// m_Timeouts counts waits that expired.
		/// </summary>
		public int m_Retries;
		public int m_Timeouts;

		public bool m_Valid;

		/// <summary>
		/// The last reply accepted by OnLoadStorageInfoResponse; it is cleared before each request.
		/// </summary>
		public SBMStorageInfo m_InfoResponse;

		private SBMStorageData m_ReadData;
		private SBMStorageWrite m_WriteResponse;
		private SBMStorageInfo m_InfoCRCResponse;

		public SBMStorage(SBMdriver sbm, StorageTypes stype)
		{
			this.m_SBMdriver = sbm;
			this.m_SectionType = stype;
			this.m_ReadDoneEvent = new AutoResetEvent(false);
			this.m_InfoDoneEvent = new AutoResetEvent(false);
			this.m_WriteDoneEvent = new AutoResetEvent(false);
			this.m_Retries = 0;
			this.m_Timeouts = 0;

			// Geometry is loaded only when already connected. Otherwise m_Valid stays false and
			// the sector fields stay zero, so ReadStorage and WriteStorage return false until
			// LoadStorageInfo succeeds.
			if (this.m_SBMdriver.IsConnected())
			{
				// load the storage info
				this.m_Valid = this.LoadStorageInfo(0, 0);
			}
			else
			{
				this.m_Valid = false;
			}
		}

		/// <summary>
		/// Copies length bytes starting at offset into binStream one sector at a time, fetching
		/// each sector with ReadSection. With a sector size of 64 and a length of 150, the passes
		/// read 64, 64 and 22 bytes, and offset advances by 64 each time. It returns false at the
		/// first failed sector, after earlier sectors have already gone to binStream.
		/// </summary>
		public bool ReadStorage(BinaryWriter binStream, Int16 offset, Int16 length, StorageProgressDelegate reporter)
		{
			// no sector size means the storage info never loaded
			if (this.m_SectorSize == 0)
			{
				return false;
			}

			byte[] sectorBuffer = new byte[m_SectorSize];
			
			StorageProgressReport progress = new StorageProgressReport(length);

			progress.Done = 0;
			
			while (length != 0)
			{
				Int16 bytesRead;
				bool bSuccess;

				if (length < this.m_SectorSize)
				{
					bSuccess = ReadSection(sectorBuffer, offset, length);
				}
				else
				{
					bSuccess = ReadSection(sectorBuffer, offset, this.m_SectorSize);
				}

				if (bSuccess)
				{
					// The last pass writes only the remaining bytes; the rest of the buffer still
					// holds data from the previous sector.
					if (length > this.m_SectorSize)
						bytesRead = this.m_SectorSize;
					else
						bytesRead = length;
					binStream.Write(sectorBuffer, 0, bytesRead);
				}
				else
				{
					return false;
				}

				offset += this.m_SectorSize;
				length -= bytesRead;

				if (reporter != null)
				{
					progress.Done += bytesRead;
					reporter.Invoke(progress);
				}
			}
			return true;
		}

		/// <summary>
		/// Sends length bytes from binStream as one write message, with no sector splitting and no
		/// readiness probe. It succeeds only if the echoed offset, length and CRC16 of the data all
		/// match within 2 seconds.
		/// </summary>
		public bool WriteBytes(BinaryReader binStream, Int16 offset, Int16 length)
		{
			byte[] data = binStream.ReadBytes(length);
			Int16 crc = SBMdriver.Crc16(data, length, 0);

			this.m_WriteDoneEvent.Reset();

			// Subscribing before sending keeps a fast reply from being missed. Removing with a new
			// delegate instance works because delegates compare equal by target and method.
			this.m_SBMdriver.SBMStorageWriteResponse += new SBMdriver.SBMResponseDelegate(OnStorageWriteBytes);
			m_WriteResponse = null;
			this.m_SBMdriver.SendWriteStorageData(m_SectionType, offset, length, data);

			if (!this.m_WriteDoneEvent.WaitOne(2000, false))
			{
				this.m_Timeouts++;
				m_WriteResponse = null;
			}

			this.m_SBMdriver.SBMStorageWriteResponse -= new SBMdriver.SBMResponseDelegate(OnStorageWriteBytes);

			if (m_WriteResponse != null && m_WriteResponse.m_Offset == offset && m_WriteResponse.m_Length == length && m_WriteResponse.m_Crc == crc)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		/// <summary>
		/// Keeps only the first reply after the field was cleared, so a late duplicate cannot
		/// replace the one being checked.
		/// </summary>
		private void OnStorageWriteBytes(SBMResponse r)
		{
			if ((this.m_WriteDoneEvent != null) && (this.m_WriteResponse == null))
			{
				this.m_WriteResponse = (SBMStorageWrite)r;
				this.m_WriteDoneEvent.Set();
			}
		}

		/// <summary>
		/// Writes length bytes from binStream at offset using only whole-sector writes, reading
		/// partly covered sectors first so their other bytes survive. With sector size 64, offset
		/// 70 and length 100, the sector at 64 is read, 58 bytes are placed from index 6, and the
		/// sector is written back. Offset then becomes 128, and the remaining 42 bytes go to the
		/// start of the sector at 128, merged with its existing contents.
		/// </summary>
		public bool WriteStorage(BinaryReader binStream, Int16 offset, Int16 length, StorageProgressDelegate reporter)
		{
			// no sector size means the storage info never loaded
			if (this.m_SectorSize == 0)
			{
				return false;
			}

			byte[] sectorBuffer = new byte[m_SectorSize];

			StorageProgressReport progress = new StorageProgressReport(length);

			// if the requested offset is not a multiple of the sectorsize, handle it as a special case
			if ((offset % this.m_SectorSize) != 0)
			{
				// get the beginning of the sector we are overwriting
				Int16 partialStart = (Int16)(offset / this.m_SectorSize * this.m_SectorSize);
				// need to merge the new bytes with the data in the existing sector
				Int16 partialOffset = (Int16)(offset % this.m_SectorSize);
				
				// for simplicity, read the entire sector so we have the same amount of data to write back
				if (!ReadSection(sectorBuffer, partialStart, this.m_SectorSize))
				{
					return false;
				}

				Int16 toWrite = (Int16)(this.m_SectorSize - partialOffset);
				if (toWrite > length)
					toWrite = length;

				binStream.Read(sectorBuffer, partialOffset, toWrite);

				if (!WriteSector(sectorBuffer, partialStart))
				{
					return false;
				}

				offset = (Int16)(partialStart + this.m_SectorSize);
				length -= toWrite;

				if (reporter != null)
				{
					progress.Done += toWrite;
					reporter.Invoke(progress);
				}
			}

			// now write the rest of the data in full sectors
			while (length != 0)
			{
				Int16 numBytes;

				// A length of exactly one sector also takes the else branch and is read before
				// being overwritten. Only sectors with more data still to follow skip the read.
				if (length > this.m_SectorSize)
				{
					numBytes = this.m_SectorSize;
				}
				else
				{
					numBytes = length;

					if (!ReadSection(sectorBuffer, offset, this.m_SectorSize))
					{
						return false;
					}
				}

				binStream.Read(sectorBuffer, 0, numBytes);

				// Offset is sector-aligned here, so the rounding leaves it unchanged.
				if (!WriteSector(sectorBuffer, (Int16)((offset / this.m_SectorSize) * this.m_SectorSize)))
				{
					return false;
				}

				offset += this.m_SectorSize;
				length -= numBytes;

				if (reporter != null)
				{
					progress.Done += numBytes;
					reporter.Invoke(progress);
				}
			}

			return true;
		}

		/// <summary>
		/// Makes one request with a 20 ms wait. On a reply with the matching storage ID, it stores
		/// the sector count, the sector size, their product as the section size (32 sectors of 64
		/// bytes give 2048), and the CRC.
		/// </summary>
		public bool LoadStorageInfo(Int16 offset, Int16 length)
		{
			int qnt = 0;
			m_InfoDoneEvent.Reset();

			if (!this.m_SBMdriver.IsConnected())
			{
				return false;
			}

			this.m_SBMdriver.SBMStorageInfoResponse += new SBMdriver.SBMResponseDelegate(this.OnLoadStorageInfoResponse);

			int iQnt = 1;
			int iTimeout = 20;

			for (qnt = 0; qnt < iQnt; qnt++)
			{
				this.m_InfoResponse = null;

				this.m_SBMdriver.SendReadStorageInfo(this.m_SectionType, offset, length);

				if (m_InfoDoneEvent.WaitOne(iTimeout, false))
				{
					if (this.m_InfoResponse != null)
					{
						if (this.m_InfoResponse.m_StorageID == this.m_SectionType)
						{
							this.m_Sectors = (Int16)this.m_InfoResponse.m_Sectors;
							this.m_SectorSize = (Int16)this.m_InfoResponse.m_SectorSize;
							this.m_SectionSize = (Int16)(this.m_InfoResponse.m_SectorSize * this.m_InfoResponse.m_Sectors);
							this.m_SectionCRC = this.m_InfoResponse.m_CRC;

							this.m_SBMdriver.SBMStorageInfoResponse -= new SBMdriver.SBMResponseDelegate(this.OnLoadStorageInfoResponse);

							// qnt is still the loop index here, so a first-try success adds no
							// retries; a failed pass adds 1 after the loop.
							this.m_Retries += qnt;

							return true;
						}
					}
					else
					{
						this.m_Timeouts++;
					}
				}
			}

			this.m_Retries += qnt;

			this.m_SBMdriver.SBMStorageInfoResponse -= new SBMdriver.SBMResponseDelegate(this.OnLoadStorageInfoResponse);

			return false;
		}

		/// <summary>
		/// Thread.Sleep(0) gives up the rest of the time slice so the waiting thread can run.
		/// </summary>
		private void OnLoadStorageInfoResponse(SBMResponse r)
		{
			if ((this.m_InfoDoneEvent != null) && (this.m_InfoResponse == null))
			{
				this.m_InfoResponse = (SBMStorageInfo)r;
				this.m_InfoDoneEvent.Set();
				Thread.Sleep(0);
			}
		}

		/// <summary>
		/// Fills the first length bytes of data from the device starting at offset, using requests
		/// of at most 16 bytes, each waited on for up to 3 seconds; length 40 gives chunks of 16,
		/// 16 and 8. A reply is accepted only when its storage ID, length and offset match the
		/// request; otherwise, or on timeout, the same chunk is requested again. qnt counts total
		/// failures, not consecutive ones, so the tenth failure anywhere ends the read.
		/// </summary>
		private bool ReadSection(byte[] data, Int16 offset, Int16 length)
		{
			int qnt = 0;

			if (!this.m_SBMdriver.IsConnected())
			{
				return false;
			}

			if (data.Length < length)
			{
				return false;
			}

			this.m_ReadDoneEvent.Reset();

			this.m_SBMdriver.SBMStorageDataResponse += new SBMdriver.SBMResponseDelegate(this.OnStorageSectorRead);

			Int16 thisOffset = offset;
			Int16 lengthRead = 0;

			while ((lengthRead != length) && (qnt < 10))
			{
				this.m_ReadData = null;

				Int16 maxLen = (Int16)(length - lengthRead);

				if (maxLen > 16)
				{
					maxLen = 16;
				}
				this.m_SBMdriver.SendReadStorageData(this.m_SectionType, thisOffset, maxLen);

				if (this.m_ReadDoneEvent.WaitOne(3000, false))
				{
					if ((this.m_ReadData != null) && (this.m_ReadData.m_StorageID == this.m_SectionType) && (this.m_ReadData.m_Length == maxLen) && (this.m_ReadData.m_Offset == thisOffset))
					{
						Array.Copy(this.m_ReadData.m_Data, 0, data, lengthRead, this.m_ReadData.m_Length);

						lengthRead += (Int16)this.m_ReadData.m_Length;
						thisOffset += maxLen;
					}
					else
					{
						qnt++;
					}
				}
				else
				{
					this.m_Timeouts++;
					qnt++;
				}
			}

			this.m_Retries += qnt;

			this.m_SBMdriver.SBMStorageDataResponse -= new SBMdriver.SBMResponseDelegate(this.OnStorageSectorRead);

			return (lengthRead == length);
		}

		private void OnStorageSectorRead(SBMResponse r)
		{
			if ((this.m_ReadDoneEvent != null) && (this.m_ReadData == null))
			{
				this.m_ReadData = (SBMStorageData)r;
				this.m_ReadDoneEvent.Set();
				Thread.Sleep(0);
			}
		}

		/// <summary>
		/// Writes one full sector from data at offset in 16-byte messages, then requests storage
		/// info over that sector and compares its CRC with the CRC16 of data. It makes up to 10
		/// attempts. A chunk timeout or a mismatched echo abandons the attempt, and the next
		/// attempt starts again from the start of the sector.
		/// </summary>
		private bool WriteSector(byte[] data, Int16 offset)
		{
			int qnt = 0;

			this.m_WriteDoneEvent.Reset();

			if (!this.m_SBMdriver.IsConnected())
			{
				return false;
			}

			this.m_SBMdriver.SBMStorageWriteResponse += new SBMdriver.SBMResponseDelegate(this.OnStorageSectorWrite);

			// retries
			this.m_WriteResponse = null;
			this.m_InfoCRCResponse = null;

			for (qnt = 0; qnt < 10; qnt++)
			{
				Int16 thisOffset = offset;
				this.m_WriteResponse = null;

				// special case for first data block. We send an "empty message that doesn't really writes anything (it
				// was not part of the specs. This helps to know if other end is ready or not).
				if ((this.m_SectionType != StorageTypes.EEPROM1) && (this.m_SectionType != StorageTypes.EEPROM2) && (this.m_SectionType != StorageTypes.RAM))
				{
					this.m_SBMdriver.SendWriteStorageData(this.m_SectionType, thisOffset, 0, null);
					// For storage types other than EEPROM1, EEPROM2 and RAM, the probe's echo must
					// arrive within 2 seconds; otherwise this attempt writes nothing.
					if (!this.m_WriteDoneEvent.WaitOne(2000, false))
					{
						this.m_Timeouts++;
						this.m_WriteResponse = null;
					}
				}
				else
				{
					// this is used to skip special case for eeproms
					this.m_WriteResponse = new SBMStorageWrite();
				}

				// was write successful ?
				if (this.m_WriteResponse != null)
				{
					Int16 bytesWrote = 0;

					// Each pass sends 16 bytes of data at thisOffset; a 64-byte sector takes four
					// messages, at offset, offset+16, offset+32 and offset+48.
					while (bytesWrote < this.m_SectorSize)
					{
						this.m_WriteResponse = null;

						byte[] buffer = new byte[16];

						for (int i = 0; i < 16; i++)
						{
							buffer[i] = data[bytesWrote + i];
						}

						this.m_WriteDoneEvent.Reset();
						this.m_SBMdriver.SendWriteStorageData(this.m_SectionType, thisOffset, 16, buffer);
						if (!this.m_WriteDoneEvent.WaitOne(2000, false))
						{
							this.m_Timeouts++;
							break;
						}
						else
						{
							if ((this.m_WriteResponse != null) 
								&& (this.m_WriteResponse.m_StorageID == this.m_SectionType) 
								&& (this.m_WriteResponse.m_Length == 16) 
								&& (this.m_WriteResponse.m_Offset == thisOffset))
							{
								bytesWrote += 16;
								thisOffset += 16;
							}
							else
							{
								break;
							}
						}
					}

					// confirm write by checking the crc
					if (bytesWrote == this.m_SectorSize)
					{
						this.m_InfoCRCResponse = null;

						Int16 crc = SBMdriver.Crc16(data, this.m_SectorSize, 0);

						// The CRC reply comes through the info event but signals m_WriteDoneEvent.
						// It is stored in m_InfoCRCResponse, so m_InfoResponse is left untouched.
						this.m_SBMdriver.SBMStorageInfoResponse+=new SBMdriver.SBMResponseDelegate(this.OnStorageSectorCrc);
						
						this.m_WriteDoneEvent.Reset();
						
						this.m_SBMdriver.SendReadStorageInfo(this.m_SectionType, offset, this.m_SectorSize);

						if (!this.m_WriteDoneEvent.WaitOne(5000, false))
						{
							this.m_Timeouts++;
							this.m_SBMdriver.SBMStorageInfoResponse -= new SBMdriver.SBMResponseDelegate(this.OnStorageSectorCrc);
							break;
						}
						else
						{
							if ((this.m_InfoCRCResponse != null) 
								&& (this.m_InfoCRCResponse.m_StorageID == this.m_SectionType) 
								&& (this.m_InfoCRCResponse.m_Length == this.m_SectorSize) 
								&& (this.m_InfoCRCResponse.m_Offset == offset)
								&& (this.m_InfoCRCResponse.m_CRC == crc))
							{
								// success
								this.m_Retries += qnt;
								// m_Retries receives the number of failed attempts that came
								// before this one.
								qnt = 0;
								this.m_SBMdriver.SBMStorageWriteResponse -= new SBMdriver.SBMResponseDelegate(this.OnStorageSectorWrite);
								this.m_SBMdriver.SBMStorageInfoResponse -= new SBMdriver.SBMResponseDelegate(this.OnStorageSectorCrc);

								return true;
							}

							// On a mismatched CRC reply, as on a CRC timeout above, break leaves
							// the for loop itself, so no further attempt is made and false is
							// returned.
							this.m_SBMdriver.SBMStorageInfoResponse -= new SBMdriver.SBMResponseDelegate(this.OnStorageSectorCrc);
							break;
						}
					}
				}
			}

			// After 10 full attempts qnt is 10; after an early break it is the index of the
			// attempt that broke out.
			this.m_Retries += qnt;

			this.m_SBMdriver.SBMStorageWriteResponse -= new SBMdriver.SBMResponseDelegate(this.OnStorageSectorWrite);

			return false;
		}
		private void OnStorageSectorWrite(SBMResponse r)
		{
			if ((this.m_WriteDoneEvent != null) && (this.m_WriteResponse == null))
			{
				this.m_WriteResponse = (SBMStorageWrite)r;
				this.m_WriteDoneEvent.Set();
			}
		}
		/// <summary>
		/// Sets the same event as the write-echo handler. The CRC wait tells the two replies apart
		/// by checking m_InfoCRCResponse.
		/// </summary>
		private void OnStorageSectorCrc(SBMResponse r)
		{
			if ((this.m_WriteDoneEvent != null) && (this.m_InfoCRCResponse == null))
			{
				this.m_InfoCRCResponse = (SBMStorageInfo)r;
				this.m_WriteDoneEvent.Set();
			}
		}
	}
}
