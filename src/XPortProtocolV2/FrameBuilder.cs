/*
 * FrameBuilder hands each request to a new Builder, and BuilderBase gives command builders a
 * fixed-length string encoder.
 */
using System;
using XPortProtocolV2.Cmd1XX;
using XPortProtocolV2.Extensions;


namespace XPortProtocolV2
{
    public class FrameBuilder:IFrameBuilder
    {
        public byte[] Encode(BuilderCmdBaseDto dto)
        {
            return new Builder().Build(dto);

        }
    }

    public class BuilderBase
    {
        /// <summary>
        /// If EncodeString throws for this value, a run of asterisks is encoded at the same length
        /// instead, so a payload is still produced.
        /// </summary>
        protected byte[] EncodeFixedLengthString(string password, byte len)
        {
            byte[] arr;
            try
            {
                arr = password.EncodeString(len);
            }
            catch (Exception)
            {
                arr = "******************************************".EncodeString(len);
            }
            return arr;
        }        
    }
}
