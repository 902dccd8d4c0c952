/*
 * Holds one registered device's name, index, type, creating IP and creation time, and converts
 * between this object and an ASN.1 sequence. The parsing constructor reads six components in a
 * fixed order and stops at the first one of the wrong type, leaving it and all later fields at
 * their defaults. getASNSequence writes the same order back. Display properties build localized
 * text for lists, and CompareTo orders devices by index.
 */
using GalroTo.Utilities.Mathematics;
using BrariTro.CoreClasses.ASN._1;
using System;

namespace BrariTro.CoreClasses.ASN._1
{
    public class MobileDevice : IComparable<MobileDevice>
    {
        /// <summary>
        /// Device type IDs stored in mobileDeviceTypeId and mapped to labels by typeIDString.
        /// </summary>
        public const int kIPhone = 1;
        public const int kAndroid = 2;
        public const int kMac = 3;
        public const int kWindowsPC = 4;
        public const int kWindowsPhone = 5;

        /// <summary>
        /// Sequences whose version number is greater than this are rejected while parsing, and
        /// encoding always writes this value.
        /// </summary>
        public const int kASNSequenceVersion1_0 = 0x00010000;
        public const int kASNCurrentSequenceVersion = kASNSequenceVersion1_0;

        /// <summary>
        /// Version read from the input; it is used only for the range check, since encoding writes
        /// the constant instead.
        /// </summary>
        private int asnSequenceVersion;

        public string deviceName { get; set; }
        public BigInteger deviceIndex { get; set; }
        public DateTime dateCreated { get; set; }

        /// <summary>
        /// Localized label followed by the creation time as two-digit day, month and year plus
        /// 24-hour time.
        /// </summary>
        public string dateCreatedString
        {
            get
            {
                return SecLocString.getString("device_created") + " " + dateCreated.ToString("dd.MM.yy HH:mm:ss");
            }
            set
            {

            }
        }

        public int mobileDeviceTypeId;

        /// <summary>
        /// Any type ID outside 1 to 5, including the default 0 of a device whose type was never
        /// parsed, yields the Unknown label.
        /// </summary>
        public string typeIDString
        {
            get
            {
                switch (this.mobileDeviceTypeId)
                {
                    case kAndroid:
                        return SecLocString.getString("device_type") + " Android";
                    case kIPhone:
                        return SecLocString.getString("device_type") + " iPhone";
                    case kMac:
                        return SecLocString.getString("device_type") + " Mac";
                    case kWindowsPC:
                        return SecLocString.getString("device_type") + " Windows";
                    case kWindowsPhone:
                        return SecLocString.getString("device_type") + " Windows Phone";
                    default:
                        return SecLocString.getString("device_type") + " Unknown";
                }
            }
            set
            {

            }
        }

        private string createdFromIp;

        /// <summary>
        /// A null sequence, a wrong component type or a version that is too new stops parsing after
        /// logging, so the object is returned partly filled rather than throwing.
        /// </summary>
        public MobileDevice(ASNSequenceOrSet asnSequence)
        {
            if (asnSequence == null)
            {
                Log.write("ServerInfoDataLog.writeasnSequence is not an ASNSequenceOrSet");
                return;
            }

            int index = 0;

            // index advances after each read, so components are consumed strictly in the order
            // version, name, index, type, IP, time.
            ASNObject firstObj = asnSequence.getComponentAt(index++);
            if (firstObj is ASNInteger)
            {
                this.asnSequenceVersion = ((ASNInteger)firstObj).getValue().intValue();
            }
            else
            {
                Log.write("ServerInfoDataLog.writeThe parameter versionNumber is not an ASNInteger");
                return;
            }

            if (this.asnSequenceVersion > kASNSequenceVersion1_0)
            {
                Log.write("ServerInfoDataLog.writeThe version of this user info sequence is too new: " + this.asnSequenceVersion + " > " + kASNSequenceVersion1_0);
                return;
            }

            firstObj = asnSequence.getComponentAt(index++);
            if (firstObj is ASNUTF8String)
            {
                this.deviceName = ((ASNUTF8String)firstObj).toString();
            }
            else
            {
                Log.write("ServerInfoDataLog.writeThe parameter deviceName is not an ASNUTF8String");
                return;
            }

            firstObj = asnSequence.getComponentAt(index++);
            if (firstObj is ASNInteger)
            {
                // The value passes through a long and its text form, so only indexes within the
                // long range are carried over.
                this.deviceIndex = new BigInteger(((ASNInteger)firstObj).getValue().longValue().ToString());
            }
            else
            {
                Log.write("ServerInfoDataLog.writeThe parameter deviceIndex is not an ASNInteger");
                return;
            }

            firstObj = asnSequence.getComponentAt(index++);
            if (firstObj is ASNInteger)
            {
                this.mobileDeviceTypeId = ((ASNInteger)firstObj).getValue().intValue();
            }
            else
            {
                Log.write("ServerInfoDataLog.writeThe parameter mobileDeviceTypeId is not an ASNInteger");
                return;
            }

            firstObj = asnSequence.getComponentAt(index++);
            if (firstObj is ASNUTF8String)
            {
                this.createdFromIp = ((ASNUTF8String)firstObj).toString();
            }
            else
            {
                Log.write("ServerInfoDataLog.writeThe parameter createdFromIp is not an ASNUTF8String");
                return;
            }

            // The time is the last component: a match returns, and a mismatch falls through to the
            // log line.
            firstObj = asnSequence.getComponentAt(index++);
            if (firstObj is ASNTime)
            {
                this.dateCreated = ((ASNTime)firstObj).getTime();
                return;
            }
            Log.write("ServerInfoDataLog.writeThe parameter dateCreated is not an ASNTime");
        }

        /// <summary>
        /// Writes the six components in the order the constructor reads them, so a device can be
        /// reparsed from its own output.
        /// </summary>
        public ASNSequenceOrSet getASNSequence()
        {
            ASNSequenceOrSet result = new ASNSequenceOrSet(true);

            result.addComponent(new ASNInteger(BigInteger.valueOf(kASNSequenceVersion1_0)));
            result.addComponent(new ASNUTF8String(this.deviceName));
            result.addComponent(new ASNInteger(this.deviceIndex));
            result.addComponent(new ASNInteger(BigInteger.valueOf((long)this.mobileDeviceTypeId)));
            result.addComponent(new ASNUTF8String(this.createdFromIp));
            result.addComponent(new ASNTime(this.dateCreated, false));

            return result;
        }

        public string description()
        {
            return "--- Mobile Device-Info:\ndevice name: " + this.deviceName +
                   "\ndevice index: " + this.deviceIndex +
                   "\nmobile device type ID: " + this.mobileDeviceTypeId +
                   "\ncreated from IP: " + this.createdFromIp +
                   "\ndate created: " + this.dateCreated + "\n";
        }

        /// <summary>
        /// Returns the difference of the int values of the two indexes; index 3 compared with 5
        /// gives -2, so 3 sorts first.
        /// </summary>
        public int CompareTo(MobileDevice arg0)
        {
            int arg00Index = arg0.getDeviceIndex().intValue();
            return deviceIndex.intValue() - arg00Index;
        }

        public BigInteger getDeviceIndex()
        {
            return this.deviceIndex;
        }

        public string getDeviceName()
        {
            return this.deviceName;
        }

        public int getMobileDeviceTypeId()
        {
            return this.mobileDeviceTypeId;
        }

        public string getCreatedFromIp()
        {
            return this.createdFromIp;
        }

        public DateTime getDateCreated()
        {
            return this.dateCreated;
        }

        public void setDateCreated(DateTime dateCreated)
        {
            this.dateCreated = dateCreated;
        }

        public void setMobileDeviceTypeId(int mobileDeviceTypeId)
        {
            this.mobileDeviceTypeId = mobileDeviceTypeId;
        }

        public void setDeviceName(string deviceName)
        {
            this.deviceName = deviceName;
        }

        public void setDeviceIndex(BigInteger deviceIndex)
        {
            this.deviceIndex = deviceIndex;
        }
    }
}
