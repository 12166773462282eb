/*
 * Wraps the Curtain socket client for Siemens S7 PLCs in two styles. The first is a shared static
 * connection: Open creates it, Write and Read use it for the D area, and Close releases it. Open
 * must run first, because the other three dereference the PLC field. The second style is one-shot
 * helpers that connect on port 102, do a single read or write, and dispose the client. The 1200
 * helpers always address the D area, while the 200 Smart helpers take the area code from the
 * caller.
 */
using Curtain.DataAccess;
using Curtain.Net.Sockets.PLC;
using Curtain.Net.Sockets.PLC.Model.Siemens;
using System;

namespace ALVITIA.EvbeRel.WebMes
{
    public static class SiemensS7
    {
        /// <summary>
        /// 西门子PLC 
        /// </summary>
        public static SocketClient<SiemensS7_1200Model> PLC;

        /// <summary>
        /// 打开PLC
        /// </summary>
        /// <param name="ip">地址</param>
        /// <param name="port">端口</param>
        /// <returns></returns>
        public static SocketClient<SiemensS7_1200Model> Open(string ip, int port)
        {
            // Every later Write, Read and Close goes through the client stored here.
            PLC = new SocketClient<SiemensS7_1200Model>();
            PLC.Connect(ip, port);

            return PLC;
        }

        /// <summary>
        /// 写入PLC
        /// </summary>
        /// <param name="db">D200.214格式  内部点点前为 D200  点点后面为 .214</param>
        /// <param name="value">值</param>
        /// <returns>是否成功</returns>
        public static bool Write<T>(string db, object value)
        {  
            //PLC写入 转化对应类型写入
            PLCResult plcRes = PLC.Write<T>("D",db, (T)value);

            //返回写入结果
            return plcRes.Successed;
        }

        /// <summary>
        /// 读取PLC的值
        /// </summary>
        /// <param name="db">D200.214格式  内部点点前为 D200  点点后面为 .214</param>
        /// <returns>Object值</returns>
        public static object Read<T>(string db,object value)
        {
            //PLC读取
            PLCResult<T> plcRes = PLC.Read<T>("D", db, 1);

            //返回读取结果
            return plcRes.Data;
        }

        /// <summary>
        /// 关闭
        /// </summary>
        public static void Close()
        {
            // After Dispose the field still holds the disposed client, so Read or Write need a new
            // Open first.
            PLC.Close();
            PLC.Dispose();
        }

        #region 单位操作
        /// <summary>
        /// S7-1200连接并读取
        /// </summary>
        /// <returns></returns>
        public static PLCResult<T> PlcRead<T>(string ip,string db)
        {
            // Each call opens its own connection on port 102, the standard S7 communication port,
            // so no state is shared with the static PLC field.
            SocketClient<SiemensS7_1200Model> client1200 = new SocketClient<SiemensS7_1200Model>(); //创建实例
            client1200.Connect(ip, 102); //连接设备


            //读取D区地址
            PLCResult<T> plcRes = client1200.Read<T>("D", db, 1);
            //关闭连接
            client1200.Close();
            // The connection is released before the result is returned, so the caller gets only
            // the PLCResult.
            client1200.Dispose();

            return plcRes;
        }

        /// <summary>
        /// S7-1200连接并写入
        /// </summary>
        /// <returns></returns>
        public static PLCResult PlcWrite<T>(string ip,string db, Object value)
        {
            SocketClient<SiemensS7_1200Model> client1200 = new SocketClient<SiemensS7_1200Model>(); //创建实例
            client1200.Connect(ip, 102); //连接设备

            // plcRes is declared outside the try so it can be returned after the finally block.
            // That block closes and disposes the client even if the write throws.
            PLCResult plcRes;
            // (T)value is an unboxing cast, so value must hold exactly a T. A boxed int passed
            // with T = short throws InvalidCastException, and the client is still released.
            try
            {
                //写入D区地址
                plcRes = client1200.Write<T>("D", db, (T)value);
            }
            finally
            {
                //关闭连接
                client1200.Close();
                client1200.Dispose();
            }

            return plcRes;
        }
        #endregion

        #region 200操作
        /// <summary>
        /// S7-200Smart连接并读取
        /// </summary>
        /// <returns></returns>
        public static PLCResult<T> PlcRead200<T>(string ip, string code, string number)
        {
            // Same one-shot pattern for the S7-200 Smart model; code selects the memory area and
            // number the address within it, both forwarded unchanged.
            SocketClient<SiemensS7_200SmartModel> client200 = new SocketClient<SiemensS7_200SmartModel>(); //创建实例
            client200.Connect(ip, 102); //连接设备

            //读取指定地址
            PLCResult<T> plcRes = client200.Read<T>(code, number, 1);

            //关闭连接
            client200.Close();
            client200.Dispose();

            return plcRes;
        }

        /// <summary>
        /// S7-200Smart连接并写入
        /// </summary>
        /// <returns></returns>
        public static PLCResult PlcWrite200<T>(string ip, string code, string number,Object value)
        {
            SocketClient<SiemensS7_200SmartModel> client200 = new SocketClient<SiemensS7_200SmartModel>(); //创建实例
            client200.Connect(ip, 102); //连接设备

            PLCResult plcRes;
            // The finally releases the connection whether the cast or the write succeeds or
            // throws.
            try
            {
                //写入指定地址
                plcRes = client200.Write<T>(code, number, (T)value);
            }
            finally
            {
                //关闭连接
                client200.Close();
                client200.Dispose();
            }

            return plcRes;
        }
        #endregion
    }
}
