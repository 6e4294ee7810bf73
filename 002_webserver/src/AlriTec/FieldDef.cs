/*
 * Holds four values for one field (number, length, type byte, attribute byte), and toString joins
 * them with a separator, printing both bytes as characters.
 */
namespace AlriTec
{
    public class FieldDef
    {
        public short nFaltnr;
        public short nLgd;
        public byte cTyp;
        public byte cAttr;
        public string toString()
        {
            return nFaltnr + a.ho.쟄쟋() + nLgd + a.ho.쟄쟋() + ((char)cTyp) + a.ho.쟄쟋() + ((char)cAttr);
        }
    }
}
