using System;
using System.IO;

namespace SevenZip
{
    /// <summary>
    /// Sizes are cumulative byte counts; -1 means the size is not known.
    /// </summary>
    public interface ICodeProgress
    {
        /// <summary>
        /// Callback progress.
        /// </summary>
        /// <param name="inSize">
        /// Processed input size. -1 if unknown.
        /// </param>
        /// <param name="outSize">
        /// Processed output size. -1 if unknown.
        /// </param>
        void SetProgress(Int64 inSize, Int64 outSize);
    };

    /// <summary>
    /// Implementations read from inStream and write to outStream; -1 for inSize or outSize means
    /// the size is not known.
    /// </summary>
    public interface ICoder
    {
        /// <summary>
        /// Codes streams.
        /// </summary>
        /// <param name="inStream">
        /// input Stream.
        /// </param>
        /// <param name="outStream">
        /// output Stream.
        /// </param>
        /// <param name="inSize">
        /// input Size. -1 if unknown.
        /// </param>
        /// <param name="outSize">
        /// output Size. -1 if unknown.
        /// </param>
        /// <param name="progress">
        /// callback progress reference.
        /// </param>
        void Code(System.IO.Stream inStream, System.IO.Stream outStream,
            Int64 inSize, Int64 outSize, ICodeProgress progress);
    };

    /// <summary>
    /// Provides the fields that represent properties idenitifiers for compressing.
    /// </summary>
    public enum CoderPropID
    {
        /// <summary>
        /// Specifies default property.
        /// </summary>
        DefaultProp = 0,
        /// <summary>
        /// Specifies size of dictionary.
        /// </summary>
        DictionarySize,
        /// <summary>
        /// Specifies size of memory for PPM*.
        /// </summary>
        UsedMemorySize,
        /// <summary>
        /// Specifies order for PPM methods.
        /// </summary>
        Order,
        /// <summary>
        /// Identifiers from here through NumPasses have no shown description; meanings follow the
        /// LZMA SDK.
        /// </summary>
        BlockSize,
        PosStateBits,
        LitContextBits,
        LitPosBits,
        NumFastBytes,
        MatchFinder,
        MatchFinderCycles,
        NumPasses,
        /// <summary>
        /// Specifies number of algorithm.
        /// </summary>
        Algorithm,
        NumThreads,
        /// <summary>
        /// Specifies mode with end marker.
        /// </summary>
        EndMarker
    };

    /// <summary>
    /// Provides methods to set properties to encoder coder. 
    /// </summary>
    public interface ISetCoderProperties
    {
        /// <summary>
        /// Sets coder property.
        /// </summary>
        /// <param name="propIDs">
        /// propertiy identifier idex.
        /// </param>
        void SetCoderProperties(CoderPropID[] propIDs, object[] properties);
    };

    /// <summary>
    /// Provides methods to set properties to decoder coder.
    /// </summary>
    public interface ISetDecoderProperties
    {
        /// <summary>
        /// Sets properties to decoder coder.
        /// </summary>
        /// <param name="properties">
        /// dictionary properties.
        /// </param>
        void SetDecoderProperties(byte[] properties);
    };

    /// <summary>
    /// Writes the coder's property bytes to outStream; a decoder takes them in through
    /// ISetDecoderProperties.
    /// </summary>
    public interface IWriteCoderProperties
    {
        void WriteCoderProperties(System.IO.Stream outStream);
    }
}
