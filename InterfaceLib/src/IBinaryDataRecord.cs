/*
 * Declares a recorder for raw byte data, taking either unframed chunks or complete frames.
 */
namespace InterfaceLib
{
    public interface IBinaryDataRecord
    {
        void RecordUnFramedData(byte[] data);

        void RecordFramedData(byte[] data);
    }
}
