/*
 * Decodes one byte of bit flags for a device parameter. Each bit listed in ItemMeta.ValueFields[0]
 * is stored on the Device as a bool at position pos plus the bit index, and is also passed to an
 * optional IDataPeek. For two fixed data-type/position pairs, the static Flag_F1..Flag_F5 fields
 * are also set from particular bits. These flags are shared by every instance. pos counts bits and
 * moves forward 8 per decoded byte.
 */
using System;
using System.IO;

namespace InterfaceLib
{
    public class BitParam: IRawDataCodec
    {
        private ParamItemMeta _itemMeta;

        public ParamItemMeta ItemMeta
        {
            get { return _itemMeta; }
            set { _itemMeta = value; }
        }

        private IJConverter _converter;

        public IJConverter XConverter
        {
            get { return _converter; }
            set { _converter = value; }
        }
        
        public BitParam()
        {}
       
        public BitParam(ParamItemMeta paramItemMeta)
        {
            ItemMeta = paramItemMeta;
        }
        
        public BitParam(ParamItemMeta paramItemMeta, IJConverter converter)
        {
            ItemMeta = paramItemMeta;
            XConverter = converter;
        }

		public static bool datacheck = false;
		public static int Flag_F1 = 0;
		public static int Flag_F2 = 0;
		public static int Flag_F3 = 0;
		public static int Flag_F4 = 0;
		public static int Flag_F5 = 0;

        public int DeCode(BinaryReader reader, Device dev, ref int pos, DateTime sampleTime,IDataPeek peeker)
        {
            byte value = reader.ReadByte();
            // The byte is read before this check, so even when no fields are defined the reader
            // and pos still move past it.
            if(_itemMeta.ValueFields == null)
            {
                pos += 8;
                return 1;
            } 
            
            foreach (var item in _itemMeta.ValueFields[0])
            {
                bool isTrueFlag = Convert.ToBoolean(value & (1<<item.Key));
                byte dt = _itemMeta.DTNO;
                // The position is pos plus the bit index, cut to a byte. Example: pos 16 and bit 3
                // give position 19. The peeker key puts the data type in the high byte, so DTNO
                // 0x12 gives (0x12 << 8) + 19.
                byte posd =(byte)(pos+item.Key);

                dev.AddBoolValue(dt, posd, isTrueFlag, sampleTime);
                if (peeker != null)
                {
                    peeker.PeekBool((dt << 8) + posd, isTrueFlag, sampleTime);
                }
            }

			// Only the byte with data type 0x12 at bit position 0x10 updates Flag_F4 and Flag_F5,
			// from bits 6 and 7.
			if(_itemMeta.DTNO == 0x12 && pos == 0x10)
			{
				if(Convert.ToBoolean(value & (1<<6)))
				{
					Flag_F4 = 1;
				}
				else
				{
					Flag_F4 = 0;
				}

				if(Convert.ToBoolean(value & (1<<7)))
				{
					Flag_F5 = 1;
				}
				else
				{
					Flag_F5 = 0;
				}
			}

			// For data type 30 at position 16, bits 5, 6 and 7 go to Flag_F1, Flag_F2 and Flag_F3.
			// Example: value 0xA0 has bits 5 and 7 set and bit 6 clear, giving F1=1, F2=0 and
			// F3=1.
			if(_itemMeta.DTNO == 30 && pos == 16)
			{
				 if(Convert.ToBoolean(value & (1<<5)))
				{
					Flag_F1 = 1;
				}
				else
				{
					Flag_F1= 0;
				}
                if (Convert.ToBoolean(value & (1 << 6)))
				{
					Flag_F2 = 1;
				}
				else
				{
					Flag_F2 = 0;
				}

                if (Convert.ToBoolean(value & (1 << 7)))
				{
					Flag_F3 = 1;
				}
				else
				{
					Flag_F3 = 0;
				}
			}

            pos += 8;

            return 1;
        }

        public void EnCode(BinaryWriter writer, int data)
        {
            throw new NotSupportedException();
        }
    }
}
