/*
 * Loads, edits and saves a binary table of localized strings keyed by ASCII IDs, and can present
 * that table as a DataTable. Load reads a header, one offset record per item, an ASCII ID block, a
 * UTF-16 string block and a filename block; when the minor version is 1 it also reads per-item
 * speaker indexes, speaker offsets and speaker names. ProcessData then turns the offsets into
 * LocalizationItem objects and resolves the speaker names. Save writes the same sequence in the
 * same order, so readers and writers must change together. A speaker index of 255 means no speaker
 * throughout.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Data;
using System.Collections;

namespace GartaRa.Common.Asset
{
	/// <summary>
	/// A LocalizationDatabase corresponds to a loaded instance of a .tgl file.
	///
	/// It is capable of loading and saving .tgl files.
	///
	/// It also exposes a DataTable so it can be "bound" to a DataGrid.
	/// </summary>
	public class LocalizationDatabase
	{
		/// <summary>
		/// Written and read as a 32-bit int; Load rejects a file whose first int differs.
		/// </summary>
		private const int TG_LOCALIZATION_DATABASE_FILE_HEADER_MAGIC_NUMBER = (short)0x1701;

		// Save always writes the version 1.1 layout (a speaker index per item), so a database
		// that was not loaded from a file starts at that version.
		private int m_uiMajorVersionNum = 1;
		private int m_uiMinorVersionNum = 1;

		/// <summary>
		/// Built lazily by GetDataTable and then reused; its rows are a copy of Items, not a live
		/// view.
		/// </summary>
		private DataTable m_kDataTable = null;
		private LocalizationItemCollection m_Items = new LocalizationItemCollection();

		/// <summary>
		/// Speaker count read from the header; ProcessData loops over this value, while Save writes
		/// Speakers.Count, so the two can differ after edits.
		/// </summary>
		private int m_uiNumSpeakers;
		private LocalizationSpeakerCollection m_Speakers = new LocalizationSpeakerCollection();

		/// <summary>
		/// Set by Load only when the file exists; Save writes to this path, and Save(string)
		/// replaces it.
		/// </summary>
		private string m_pcDatabaseFilename;

		/// <summary>
		/// One offset record in the older layout: three ints that locate the item's ID, string and
		/// filename within their blocks.
		/// </summary>
		private class OffsetDataOld
		{
			public int iIDOffset;
			public int iStringOffset;
			public int iFilenameOffset;

			public OffsetDataOld () { }

			public virtual void Load(BinaryReader binaryStream)
			{
				iIDOffset = binaryStream.ReadInt32();
				// Stored as a count of 2-byte chars; doubling turns it into a byte offset, so 7
				// becomes 14.
				iStringOffset = binaryStream.ReadInt32() * 2; // Number of 2 byte chars
				iFilenameOffset = binaryStream.ReadInt32();
			}

			/// <summary>
			/// The older layout has no speaker data, so every item reports 255, meaning no speaker.
			/// </summary>
			public	virtual int GetSpeakerIndex() { return 255; }
		}

		/// <summary>
		/// Record for minor version 1, which adds a fourth int: the item's position in the speaker
		/// index block.
		/// </summary>
		private class OffsetData : OffsetDataOld
		{
			public int iSpeakerIndexOffset;

			public OffsetData () { }

			public override void Load(BinaryReader binaryStream)
			{
				base.Load(binaryStream);
				iSpeakerIndexOffset = binaryStream.ReadInt32();
			}

			public	override int GetSpeakerIndex() { return iSpeakerIndexOffset; }
		}

		/// <summary>
		/// Holds records of both layouts; ProcessData reads them through the base type.
		/// </summary>
		private class OffsetDataCollection : System.Collections.CollectionBase
		{
			public OffsetDataOld this [int index]
			{
				get { return ((OffsetDataOld)(List[index])); }
				set { List[index] = value; }
			}

			public int Add (OffsetDataOld item)
				{ return (List.Add(item)); }
		}

		/// <summary>
		/// Speaker names in the order they were added; the hashtable maps each name to its index so
		/// GetIndex needs no scan. Null and duplicate names are rejected with -1.
		/// </summary>
		public class LocalizationSpeakerCollection : System.Collections.CollectionBase
		{	
			public string this [int index]
			{
				get { return ((string)(List[index])); }
				set { List[index] = value; }
			}

			public int Add (string item)
			{
				if (item != null && m_kTable.ContainsKey(item) == false)
				{
					m_kTable.Add(item,m_iIndex++);
				   return (List.Add(item));
				}
				return -1;
			}

			/// <summary>
			/// Resets the counter together with the list, so the next name added gets index 0
			/// again.
			/// </summary>
			public void Clear()
			{ 
				m_kTable.Clear();

				m_iIndex = 0;
				List.Clear();
			}

			/// <summary>
			/// Returns 255 for null or unknown names, the same value ProcessData treats as no
			/// speaker and SaveSpeakerIndexBlock writes as a byte.
			/// </summary>
			public int GetIndex (string item)
			{
				try 
				{
					if (item != null && m_kTable.ContainsKey(item) == true)
					{
						return (int)m_kTable[item];   
					}

					return 255;
				}
				catch (Exception e)
				{
					System.Console.WriteLine(e.ToString());
					return 255;
				}
			}

			private int m_iIndex = 0;
			private Hashtable m_kTable = new Hashtable();
		} // LocalizationSpeakerCollection

		/// <summary>
		/// Private, so instances come only from Create.
		/// </summary>
		private LocalizationDatabase(){}

		/// <summary>
		/// Always returns a database; if the file is missing, the database is empty and has no
		/// filename.
		/// </summary>
		public static LocalizationDatabase Create (string pcFilename)
		{
			LocalizationDatabase kDb = new LocalizationDatabase();
			kDb.Load(pcFilename);

			return kDb;
		}

		/// <summary>
		/// Items and Speakers are not cleared first, so loading into a filled database appends, and
		/// the collections skip keys or names already present. Errors are written to the console
		/// rather than thrown, which leaves whatever items were added before the failure.
		/// </summary>
		public void Load(string pcFilename)
		{
			if (!File.Exists(pcFilename))
			{
				return;
			}

			m_pcDatabaseFilename = pcFilename;

			FileStream fs = new FileStream(pcFilename, FileMode.Open, FileAccess.Read);
			BinaryReader br = new BinaryReader(fs);
			
			try
			{
				// The reads follow the file's layout; each step consumes exactly the bytes the
				// next one expects.
				int iNumItems = LoadHeader(br);

				OffsetDataCollection kOffsetCollection = LoadOffsets(br, iNumItems);

				byte[] IDBlock = LoadNextByteDataBlock(br);

				byte[] StringBlock = LoadNextDByteDataBlock(br);

				byte[] FilenameBlock = LoadNextByteDataBlock(br);

				byte[] SpeakerIndex = null;
				int[] SpeakerOffsets = null;
				byte[] SpeakerBlock = null;

				// Must match the check in LoadHeader, because only minor version 1 files carry
				// speaker blocks.
				if (m_uiMinorVersionNum == 1)
				{
					SpeakerIndex = LoadNextByteDataBlock(br);
					SpeakerOffsets = LoadSpeakerOffsets(br, m_uiNumSpeakers);
					SpeakerBlock = LoadNextByteDataBlock(br);
				}

				ProcessData(kOffsetCollection, IDBlock, StringBlock, FilenameBlock,
							SpeakerIndex, SpeakerOffsets, SpeakerBlock);
			}
			catch (Exception e)
			{
				System.Console.WriteLine(e.ToString());
			}
			finally
			{
				br.Close();
			}
		}

		/// <summary>
		/// Reads the magic, the major and minor versions, the item count and, for minor version 1,
		/// the speaker count; the major version is stored but not checked.
		/// </summary>
		private int LoadHeader (BinaryReader binaryReader)
		{
			int Header = binaryReader.ReadInt32();
			if (Header != TG_LOCALIZATION_DATABASE_FILE_HEADER_MAGIC_NUMBER)
			{
				throw new FileLoadException("TGL Magic Number was not found in " + DatabaseFilename);
			}
			m_uiMajorVersionNum = binaryReader.ReadInt32();
			m_uiMinorVersionNum = binaryReader.ReadInt32();

			int iNumItems = binaryReader.ReadInt32();

			if (m_uiMinorVersionNum == 1)
			{
				m_uiNumSpeakers = binaryReader.ReadInt32();
			}

			return iNumItems;
		}

		private OffsetDataCollection LoadOffsets (BinaryReader binaryReader, int iNumItems)
		{
			OffsetDataCollection kDataCollection = new OffsetDataCollection();

			OffsetDataOld kDataStorage;

			for (int ii = 0; ii < iNumItems; ++ii)
			{
				if (m_uiMinorVersionNum == 1)
				{
					kDataStorage = new OffsetData();
				}
				else
				{
					kDataStorage = new OffsetDataOld();
				}

				kDataStorage.Load(binaryReader);

				kDataCollection.Add(kDataStorage);
			}

			return kDataCollection;
		}

		private int[] LoadSpeakerOffsets (BinaryReader binaryReader, int iNumSpeakers)
		{
			int[] pkOffsets = new int[iNumSpeakers];

			for (int ii = 0; ii < iNumSpeakers; ++ii)
			{
				pkOffsets[ii] = binaryReader.ReadInt32();
			}

			return pkOffsets;
		}

		/// <summary>
		/// Reads a 32-bit byte count followed by that many bytes; at end of stream ReadBytes can
		/// return fewer.
		/// </summary>
		private byte[] LoadNextByteDataBlock(BinaryReader binaryReader)
		{
			int iIDBlockSize = binaryReader.ReadInt32();
			return binaryReader.ReadBytes(iIDBlockSize);
		}
		
		/// <summary>
		/// The size prefix counts 2-byte chars, so a prefix of 10 reads 20 bytes.
		/// </summary>
		private byte[] LoadNextDByteDataBlock(BinaryReader binaryReader)
		{
			int iStringBlockSize = binaryReader.ReadInt32();
			iStringBlockSize *= 2;
			return binaryReader.ReadBytes(iStringBlockSize);
		}

		/// <summary>
		/// Works in three passes: build items from the offsets, collect the speaker names, then
		/// resolve each item's speaker index to a name. An offset past the end of a block raises
		/// IndexOutOfRangeException in the first pass, which ends the whole method, so later items
		/// and all speaker names are skipped.
		/// </summary>
		private void ProcessData(OffsetDataCollection offsetCollection, byte[] IDBlock, 
									byte[] captionBlock, byte[] FilenameBlock,
									byte[] SpeakerIndexBlock, int[] SpeakerOffsets, byte[] SpeakerBlock)
		{
			for (int ii = 0; ii < offsetCollection.Count; ++ii)
			{
				LocalizationItem strDataPair = new LocalizationItem();
				try
				{
					strDataPair.Key = ReadASCIIString(IDBlock, offsetCollection[ii].iIDOffset);
					strDataPair.Value = ReadUnicodeString(captionBlock, offsetCollection[ii].iStringOffset);
					strDataPair.Filename = ReadASCIIString(FilenameBlock, offsetCollection[ii].iFilenameOffset);

					// GetSpeakerIndex gives a position in the index block, and the byte stored
					// there is the speaker's position in the speaker list; an index block too
					// short for it falls back to 255.
					if (m_uiMinorVersionNum == 1 &&
						SpeakerIndexBlock.Length > offsetCollection[ii].GetSpeakerIndex())
					{
						strDataPair.SpeakerIndex = SpeakerIndexBlock[offsetCollection[ii].GetSpeakerIndex()];
					}
					else
					{
						strDataPair.SpeakerIndex = 255;
					}
				}

				catch (IndexOutOfRangeException e)
				{
					System.Console.WriteLine(e.ToString());
					return;
				}

				// Items.Add skips keys already present, so a duplicate ID keeps its first entry.
				Items.Add(strDataPair);
			}

			for (int ii = 0; ii < m_uiNumSpeakers; ++ii)
			{
				// Offsets at or past the end of the block are skipped, and Speakers.Add drops
				// duplicate names.
				if (SpeakerBlock.Length > SpeakerOffsets[ii])
				{
					string kSpeaker = ReadASCIIString(SpeakerBlock, SpeakerOffsets[ii]);
					m_Speakers.Add(kSpeaker);
				}
			}

			for (int ii = 0; ii < m_Items.Count; ++ii)
			{
				int iSpeakerIndex = m_Items[ii].SpeakerIndex;
				// An index beyond the speakers actually collected resolves to an empty name
				// instead of failing.
				if (iSpeakerIndex != 255 && iSpeakerIndex < m_Speakers.Count)
				{
					m_Items[ii].Speaker = m_Speakers[iSpeakerIndex];
				}
				else
				{
					m_Items[ii].Speaker = String.Empty;
				}
			}
		}

		/// <summary>
		/// Reads a zero-terminated ASCII string starting at iOffset; for the bytes a, b, 0, c, d,
		/// 0, offset 3 gives "cd". An empty block gives an empty string.
		/// </summary>
		private string ReadASCIIString(byte[] block, int iOffset)
		{
			if (block.Length == 0) return string.Empty;
			System.Text.Encoding enc = System.Text.Encoding.ASCII;
			int iStringLength = GetASCIIStringLength(block, iOffset);
			return enc.GetString(block, iOffset, iStringLength);
		}

		/// <summary>
		/// Counts bytes up to the next zero byte; a string with no terminator runs past the end and
		/// throws IndexOutOfRangeException.
		/// </summary>
		private int GetASCIIStringLength(byte[] block, int iOffset)
		{
			int iStringLength = 0;
			if (block.Length == 0) return iStringLength;
			while(block[iOffset] != 0)
			{
				iOffset++;
				iStringLength++;
			}

			return iStringLength;
		}

		/// <summary>
		/// Reads a UTF-16 little-endian string that ends at a unit of two zero bytes.
		/// </summary>
		private string ReadUnicodeString(byte[] block, int iOffset)
		{
			if (block.Length == 0) return string.Empty;
			System.Text.Encoding enc = System.Text.Encoding.Unicode;
			int iStringLength = GetUnicodeStringLength(block, iOffset);
			return enc.GetString(block, iOffset, iStringLength);
		}

		/// <summary>
		/// Scans in 2-byte steps from iOffset and returns a byte count; for the bytes H, 0, i, 0,
		/// 0, 0 it returns 4, which is two chars.
		/// </summary>
		private int GetUnicodeStringLength(byte[] block, int iOffset)
		{
			int iStringLength = 0;
			if (block.Length == 0) return iStringLength;
			while(block[iOffset] != 0 || block[iOffset+1] != 0)
			{
				iOffset += 2;
				iStringLength+=2;
			}

			return iStringLength;
		}

		/// <summary>
		/// Writes the whole database to DatabaseFilename, truncating the file, in the order Load
		/// reads; an existing read-only file is left unchanged without notice. When bNullSpeaker is
		/// true, the header's speaker count and both speaker blocks are empty.
		/// </summary>
		public void Save (bool bNullSpeaker)
		{
			FileInfo info = new FileInfo(m_pcDatabaseFilename);
			if (info.Exists && (info.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
			{
				return;
			}

			FileStream fs = null;
			BinaryWriter bw = null;
			try 
			{
				fs = new FileStream(m_pcDatabaseFilename, FileMode.Create, FileAccess.ReadWrite);
				bw = new BinaryWriter(fs);
				
				// SaveOffSets must run before SaveByteDataBlock, because it computes the block
				// sizes that the block writer fills and writes.
				SaveHeader(bw, bNullSpeaker);
				int iIDLength = 0;
				int iStringLength = 0;

				SaveOffSets(bw, out iIDLength, out iStringLength);

				SaveByteDataBlock(bw, iIDLength, iStringLength);

				if (!bNullSpeaker)
				{
					SaveSpeakerIndexBlock(bw);
					SaveSpeakerDataBlock(bw);
				}
				else
				{
					SaveNullSpeakerInfo(bw);
				}
			}
			catch (ArgumentException e)
			{
				System.Console.WriteLine(e.ToString());
			}
			finally
			{	
				bw.Close();
				fs.Close();
			}
		}

		/// <summary>
		/// Saves under another filename, always without speaker data. A name ending in desc.tgl
		/// saves only the MissionName and Description items, and afterwards the full item list and
		/// the previous filename are restored; for any other name the database keeps the new
		/// filename.
		/// </summary>
		public void Save (string filename)
		{
			// If we are saving a .tgl that has a 
			// description, a desc.tgl file is generated.
			LocalizationItemCollection descItems = null;
			LocalizationItemCollection originalItems = null;
			if (filename.EndsWith("desc.tgl"))
			{
				descItems = new LocalizationItemCollection();
				originalItems = new LocalizationItemCollection();
				foreach (LocalizationItem item in Items)
				{
					originalItems.Add(item);
					if (item.Key.Equals("MissionName") ||
						item.Key.Equals("Description"))
					{
						descItems.Add(item);
					}
				}

				// Items has no setter, so the subset is swapped in by clearing and refilling the
				// same collection.
				Items.Clear();
				foreach (LocalizationItem descItem in descItems)
				{
					Items.Add(descItem);
				}
			}

			string originalFilename = (string)m_pcDatabaseFilename.Clone();
			m_pcDatabaseFilename = filename;

			try
			{
				Save(true);
			}
			finally
			{
				// Restore the items if they were swapped.
				if (filename.EndsWith("desc.tgl"))
				{
					// Clear also resets the key table, so re-adding restores the original order
					// and positions.
					Items.Clear();
					foreach (LocalizationItem originalItem in originalItems)
					{
						m_Items.Add(originalItem);
					}

					if (descItems != null)
					{
						descItems.Clear();
					}
					if (originalItems != null)
					{
						originalItems.Clear();
					}
					m_pcDatabaseFilename = originalFilename;
				}
			}
		}

		/// <summary>
		/// Mirrors LoadHeader field for field; the magic constant is written as a 32-bit int.
		/// </summary>
		private void SaveHeader (BinaryWriter binaryWriter, bool bNullSpeaker)
		{
			binaryWriter.Write(TG_LOCALIZATION_DATABASE_FILE_HEADER_MAGIC_NUMBER);
			binaryWriter.Write(m_uiMajorVersionNum);
			binaryWriter.Write(m_uiMinorVersionNum);
			binaryWriter.Write(Items.Count);

			if (m_uiMinorVersionNum == 1)
			{
				if (!bNullSpeaker)
					binaryWriter.Write(m_Speakers.Count);
				else
					binaryWriter.Write((int)0);
			}
		}

		/// <summary>
		/// Writes one offset record per item, in the form OffsetData or OffsetDataOld reads, and
		/// returns the total ID and string block sizes in bytes. For keys "A" and "BC" with values
		/// "x" and "yz", the ID offsets are 0 and 2 with a block size of 5; the string byte offsets
		/// 0 and 4 are written as chars 0 and 2, with a block size of 10.
		/// </summary>
		private void SaveOffSets (BinaryWriter binaryWriter, out int iSizeOfIDBlock, out int iSizeOfStringBlock)
		{
			int iIDOffset = 0;
			int iStringOffset = 0;
			int iSpeakerIndexOffset = 0;

			for (int ii = 0; ii < Items.Count; ++ii)
			{
				LocalizationItem item = Items[ii];

				binaryWriter.Write(iIDOffset);
				binaryWriter.Write(iStringOffset/2);
				// The filename offset is always 0, because the saved filename block is empty.
				binaryWriter.Write((int)0);
				if (m_uiMinorVersionNum == 1)
					binaryWriter.Write(iSpeakerIndexOffset);

				iIDOffset += item.Key.Length + 1;
				iStringOffset += (item.Value.Length + 1) * 2;
				// The speaker index offset is the item's own position, because
				// SaveSpeakerIndexBlock writes one byte per item in Items order.
				++iSpeakerIndexOffset;
			}

			iSizeOfIDBlock = iIDOffset; 
			iSizeOfStringBlock = iStringOffset;
		}

		/// <summary>
		/// Refreshes each item's SpeakerIndex from its Speaker name before writing, so names not in
		/// Speakers become 255; the block is a count followed by one byte per item.
		/// </summary>
		private void SaveSpeakerIndexBlock (BinaryWriter binaryWriter)
		{
			byte[] pkIndexes = new byte[Items.Count];
			for (int ii = 0; ii < Items.Count; ++ii)
			{
				LocalizationItem item = Items[ii];
				item.SpeakerIndex = m_Speakers.GetIndex(item.Speaker);
				pkIndexes[ii] = (byte)item.SpeakerIndex;
			}

			binaryWriter.Write(Items.Count);
			binaryWriter.Write(pkIndexes);
		}

		/// <summary>
		/// Writes each name's start offset, then the block size and the zero-terminated ASCII
		/// names, matching LoadSpeakerOffsets and LoadNextByteDataBlock. For the names "Al" and
		/// "Bo" the offsets are 0 and 3 and the block is 6 bytes.
		/// </summary>
		private void SaveSpeakerDataBlock (BinaryWriter binaryWriter)
		{
			int iSizeOfData = 0;
			int iTotalSize = 0;

			System.Text.Encoding asciiEncoding = System.Text.Encoding.ASCII;
			int[] pkSizes = new int[m_Speakers.Count];

			int ii;
			for (ii = 0; ii < m_Speakers.Count; ++ii)
			{
				pkSizes[ii] = iSizeOfData;
				iSizeOfData += m_Speakers[ii].Length + 1;
			}

			// Write out the offsets
			for (ii = 0; ii < m_Speakers.Count; ++ii)
			{
				binaryWriter.Write(pkSizes[ii]);
			}

			iTotalSize = iSizeOfData;

			byte[] pkData = new byte[iTotalSize];
			iSizeOfData = 0;

			try 
			{
				for (int jj = 0; jj < m_Speakers.Count; ++jj)
				{
					asciiEncoding.GetBytes(m_Speakers[jj], 0, m_Speakers[jj].Length, pkData, iSizeOfData);
					iSizeOfData += m_Speakers[jj].Length;
					pkData[iSizeOfData++] = 0;
				}
			}
			catch (ArgumentNullException e)
			{
				System.Console.WriteLine(e.ToString());
			}
			catch (ArgumentOutOfRangeException e)
			{
				System.Console.WriteLine(e.ToString());
			}

			binaryWriter.Write(iTotalSize);
			binaryWriter.Write(pkData);
		}

		/// <summary>
		/// Writes the ID block with a byte-count prefix and the string block with a char-count
		/// prefix, which LoadNextDByteDataBlock doubles back into bytes. Load reads the trailing
		/// zero int as the size of an empty filename block. If the bytes filled differ from the
		/// precomputed sizes, this is only reported on standard error, and the blocks are still
		/// written at the precomputed sizes.
		/// </summary>
		private void SaveByteDataBlock (BinaryWriter binaryWriter, int iSizeOfIDBlock, int iSizeOfStringBlock)
		{		
			int iIDBytes = 0;
			int iStringBytes = 0;

			byte[] IDBlock = new byte[iSizeOfIDBlock];
			byte[] StringBlock = new byte[iSizeOfStringBlock];

			System.Text.Encoding asciiEncoding = System.Text.Encoding.ASCII;
			System.Text.Encoding unicodeEncoding = System.Text.Encoding.Unicode;
	
			try 
			{

				foreach (LocalizationItem item in Items)
				{
					asciiEncoding.GetBytes(item.Key, 0, item.Key.Length, IDBlock, iIDBytes);
					unicodeEncoding.GetBytes(item.Value, 0, item.Value.Length, StringBlock, iStringBytes);

					iIDBytes += item.Key.Length;
					iStringBytes += item.Value.Length * 2;

					// Each entry ends with its terminator, one zero byte for IDs and two for
					// UTF-16 strings, matching the +1 terms in SaveOffSets.
					IDBlock[iIDBytes++] = 0;
					StringBlock[iStringBytes++] = 0;
					StringBlock[iStringBytes++] = 0;
				}
			}
			catch (ArgumentNullException e)
			{
				System.Console.WriteLine(e.ToString());
			}
			catch (ArgumentOutOfRangeException e)
			{
				System.Console.WriteLine(e.ToString());
			}

			if (iSizeOfIDBlock != iIDBytes)
			{
				System.Console.Error.WriteLine("wrong id offset");
			}
			binaryWriter.Write(iSizeOfIDBlock);
			binaryWriter.Write(IDBlock);

			if (iSizeOfStringBlock != iStringBytes)
			{
				System.Console.Error.WriteLine("wrong string data offset");
			}
			binaryWriter.Write(iSizeOfStringBlock/2);
			binaryWriter.Write(StringBlock);

			// Write an extra zero at the end of the data block for
			// backwards compatibility.
			binaryWriter.Write((int)0);
		}

		/// <summary>
		/// The two zero sizes stand for an empty speaker index block and an empty speaker name
		/// block; no offsets come between them because the header's speaker count was 0.
		/// </summary>
		private void SaveNullSpeakerInfo(BinaryWriter binaryWriter)
		{
			binaryWriter.Write((int)0);
			binaryWriter.Write((int)0);
		}
		
		/// <summary>
		/// Rebuilds every row from Items on each call and returns the same table instance; nothing
		/// here copies grid edits back into Items. A constraint error is printed and stops filling
		/// at that row.
		/// </summary>
		public DataTable GetDataTable()
		{
			if (m_kDataTable == null)
			{
				InitUserDataTable();
			}

			try 
			{
				m_kDataTable.Rows.Clear();

				DataRow row = null;
				 
				for (int ii = 0; ii < m_Items.Count; ++ii)
				{
					row = m_kDataTable.NewRow();
					row["ID"] = m_Items[ii].Key;
					row["String Data"] = m_Items[ii].Value;
					row["Speaker"] = m_Items[ii].Speaker;

					m_kDataTable.Rows.Add(row);
				}
			}
			catch (NoNullAllowedException e)
			{
				System.Console.WriteLine(e.ToString());
			}
			catch (ConstraintException e)
			{
				System.Console.WriteLine(e.ToString());
			}

			return m_kDataTable;
		}

		public int MajorVersionNum
		{
			get
			{
				return m_uiMajorVersionNum;
			}
		}

		public int MinorVersionNum
		{
			get
			{
				return m_uiMinorVersionNum;
			}
		}

		/// <summary>
		/// Independent of Speakers.Count; Load and ProcessData use this value, but Save does not.
		/// </summary>
		public int NumSpeakers
		{
			get
			{
				return m_uiNumSpeakers;
			}
			set
			{
				m_uiNumSpeakers = value;
			}
		}

		public LocalizationItemCollection Items
		{
			get
			{
				return m_Items;
			}
		}

		public LocalizationSpeakerCollection Speakers
		{
			get
			{
				return m_Speakers;
			}
		}

		public string DatabaseFilename
		{
			get
			{
				return m_pcDatabaseFilename;
			}
			set
			{
				m_pcDatabaseFilename = value;
			}
		}

		/// <summary>
		/// Linear search by exact key; returns null when the key is absent.
		/// </summary>
		public LocalizationItem GetItem(string key)
		{
		    LocalizationItem item = null;

			foreach(LocalizationItem this_item in Items)
			{
				if (this_item.Key == key)
				{
					item = this_item;
					break;
				}
			}

			return item;
		}

		/// <summary>
		/// ID is the unique, non-null primary key; only the Speaker column allows nulls.
		/// </summary>
		private void InitUserDataTable()
		{
			m_kDataTable = new DataTable("TGL String Table");

			DataColumn _column = new DataColumn();

			// Create first column.
			_column.DataType = System.Type.GetType("System.String");
			_column.ColumnName = "ID";
			_column.ReadOnly = false;
			_column.Unique = true;
			_column.Caption = "The String ID";
			_column.AllowDBNull=false;

			// Add the Column to the DataColumnCollection.
			m_kDataTable.Columns.Add(_column);



			// Create second column.
			_column = new DataColumn();
			_column.DataType = System.Type.GetType("System.String");
			_column.ColumnName = "String Data";
			_column.AutoIncrement = false;
			_column.Caption = "The String Data corresponding to the ID";
			_column.ReadOnly = false;
			_column.Unique = false;
			_column.AllowDBNull=false;

			// Add the column to the table.
			m_kDataTable.Columns.Add(_column);

			_column = new DataColumn();
			_column.DataType = System.Type.GetType("System.String");
			_column.ColumnName = "Speaker";
			_column.Caption = "The Speaker of the String data (if any)";
			_column.ReadOnly = false;
			_column.Unique = false;
			_column.AllowDBNull = true;

			// Add the column to the table.
			m_kDataTable.Columns.Add(_column);

			// Make the ID column the primary key column.
			DataColumn[] PrimaryKeyColumns = new DataColumn[1];
			PrimaryKeyColumns[0] = m_kDataTable.Columns["ID"];
			m_kDataTable.PrimaryKey = PrimaryKeyColumns;
		}

		/// <summary>
		/// Copies each value from kThat whose key also exists here; items here with no match in
		/// kThat get "???", and keys found only in kThat are ignored. Keys and speakers are left
		/// unchanged. With our keys A and B and their keys A and C, A takes their value and B
		/// becomes "???".
		/// </summary>
		public void CopyFrom(LocalizationDatabase kThat)
		{
			ArrayList OurItems = new ArrayList();

			// Go through each of the other database's items and copy over
			// strings where possible.
			foreach(LocalizationItem aThatItem in kThat.Items)
			{
				LocalizationItem aOurItem = GetItem(aThatItem.Key);
				if (aOurItem != null)
				{
					aOurItem.Value = aThatItem.Value;
					OurItems.Add(aOurItem);
				}
			}

			// Now go through and mark everything new as ???
			foreach(LocalizationItem aOurItem in Items)
			{
				// Membership is by item reference, checked against the items matched above.
				if (!OurItems.Contains(aOurItem))
				{
					aOurItem.Value = "???";
				}
			}
		}
	}
}
