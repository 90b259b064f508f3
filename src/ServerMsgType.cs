/**
 * 服务端消息类型
 */
public enum ServerMsgType {
	/** 系统公告 */
	SYSTEM_NOTICE,
	/** 系统更新*/
	SYSTEM_UPDATE,
	/** 系统促销*/
	SYSTEM_PROMOTE,
	/** 系统维护 */
	SYSTEM_MAINTAIN,
	/** 战报 */
	BATTLE_RECORD,
	/** 1v1演武 */
	VERSUS_RECORD
}
