using System;
using System.IO;
using System.Text;
using Agilent.CYVOTOR.Explorer.SystemBoardMCU;
using Xunit;

namespace Tests
{
    public class SystemBoardTests
    {
        [Fact]
        public void Crc16_OverArrayBlocksFileAndReader_AgreeAndMissingFileGives0BAD()
        {
            byte[] check = Encoding.ASCII.GetBytes("123456789");
            Assert.Equal((short)0x2189, SBMdriver.Crc16(check, check.Length, 0));

            byte[] data = new byte[1300];
            for (int i = 0; i < data.Length; i++)
                data[i] = (byte)(i * 7 + 3);
            short whole = SBMdriver.Crc16(data, data.Length, 0);
            short acc = 0;
            for (int at = 0; at < data.Length; at += 100)
                acc = SBMdriver.Crc16(data[at..(at + 100)], 100, acc);
            Assert.Equal(whole, acc);

            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(file, data);
                Assert.Equal(whole, SBMdriver.Crc16(file, 0, 0));
                Assert.Equal(SBMdriver.Crc16(data[2..], data.Length - 2, 0), SBMdriver.Crc16(file, 2, 0));
                Assert.Equal(SBMdriver.Crc16(data[10..], 600, 0), SBMdriver.Crc16(file, 10, 600));
                Assert.Equal((short)0x0BAD, SBMdriver.Crc16(file, 0, data.Length + 1));
                using (BinaryReader reader = new BinaryReader(File.OpenRead(file)))
                {
                    reader.ReadBytes(5);
                    Assert.Equal(SBMdriver.Crc16(data[5..], 1000, 0), SBMdriver.Crc16(reader, 1000));
                }
            }
            finally
            {
                File.Delete(file);
            }
            Assert.Equal((short)0x0BAD, SBMdriver.Crc16(file, 0, 0));
        }
    }
}
