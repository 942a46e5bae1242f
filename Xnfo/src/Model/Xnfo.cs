/*
 * Enumerations for the xnfo model's fixed values. Members tagged with XmlEnum are read and written
 * by XmlSerializer under the given text rather than the member name, so XML values that are not
 * valid C# identifiers still map to members.
 */
using System.Xml.Serialization;

namespace Xnfo.Model
{
    #region Enums

    public enum XnfoApi
    {
        none,
        opengl,
        direct3d,
        software,
        other
    };

    public enum XnfoDemoCategory
    {
        none,
        /// <summary>
        /// The serializer writes and accepts the text with the semicolon, such as intro;128bytes,
        /// so intro_128bytes only names the member in code.
        /// </summary>
        [XmlEnum("intro;128bytes")] intro_128bytes,
        [XmlEnum("intro;256bytes")] intro_256bytes,
        [XmlEnum("intro;1k")] intro_1k,
        [XmlEnum("intro;4k")] intro_4k,
        [XmlEnum("intro;64k")] intro_64k,
        demo,
        cracktro,
        invitation,
        custom
    }

    public enum XnfoDocumentMode
    {
        partial,
        complete
    }

    public enum XnfoGraphicCategory
    {
        /// <summary>
        /// The leading underscore is there because an identifier cannot begin with a digit; the XML
        /// value is still 2d;8bits.
        /// </summary>
        [XmlEnum("2d;8bits")] _2d_8bits,
        [XmlEnum("2d;24bits")] _2d_24bits,
        [XmlEnum("3d")] _3d,
        composite,
        custom,
    }

    public enum XnfoMusicCategory
    {
        tracked,
        [XmlEnum("tracked;4ch")] tracked_4ch,
        streamed,
        custom
    }

    public enum XnfoMusicFormat
    {
        mod,
        s3m,
        xm,
        it,
        dbm,
        dmf,
        rns,
        sid,
        mp3,
        ogg,
        custom
    }

    public enum XnfoPlatform
    {
        none,
        win32,
        msdos,
        /// <summary>
        /// The XML value .net starts with a dot, so the member has to carry a different name.
        /// </summary>
        [XmlEnum(".net")] dotnet,
        java,
        flash,
        linux,
        macosx,
        other
    }


    public enum XnfoVideoFormat
    {
        mpeg,
        divx,
        real,
        mov,
        custom
    }

    #endregion

}
