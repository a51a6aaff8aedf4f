/*
 * Defines the JSON message shapes that the web server and its clients exchange for login, account
 * creation and data, mail, shop, boxes, cards, war rewards, achievements, ranking, ad rewards and
 * administrator tools. Each class is a plain set of public fields, and every field is marked with
 * Newtonsoft.Json's JsonProperty, so the field name as written is the JSON key. Renaming a field
 * therefore changes the wire format for both ends, even where the name looks misspelled. Each
 * class starts with an int type field carrying the message identifier named in its comment, which
 * lets a receiver tell the shapes apart. Collections created at construction serialize as empty
 * rather than null when nothing is added, while uninitialized ones stay null.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net.NetworkInformation;


namespace WebServer
{
    /// <summary>
    /// Carries what a client-side Google sign-in produced: a display name, an access token and the
    /// account MID, all as strings that this class neither checks nor trims.
    /// </summary>
    [Serializable]
    public class Web_LoginGoogle
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_LoginGoogle
        [Newtonsoft.Json.JsonProperty]
        public int Login;      //구글 로그인 성공/실패 (서버 로그인 아님)
        [Newtonsoft.Json.JsonProperty]
        public string AccountName;          //구글로그인에서 성공할때 넘어오는 이름
        [Newtonsoft.Json.JsonProperty]
        public string GoogleAccToken;           //구글 로그인에서 성공할때 넘어오는 계정 토큰
        [Newtonsoft.Json.JsonProperty]
        public string AccountMID;		//해당 계정고유 ID
    };

    /// <summary>
    /// Facebook counterpart of Web_LoginGoogle. It carries two separate tokens, one for the account
    /// and one for the app, and has no account name field.
    /// </summary>
    [Serializable]
    public class Web_LoginFacebook
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_LoginFacebook
        [Newtonsoft.Json.JsonProperty]
        public int Login;      //페이스북 로그인 성공/실패 (서버 로그인 아님)
        [Newtonsoft.Json.JsonProperty]
        public string AccountMID;		//해당 계정고유 ID
        [Newtonsoft.Json.JsonProperty]
        public string FacebookAccToken;         //페이북 로그인에서 성공할때 넘어오는 계정 토큰
        [Newtonsoft.Json.JsonProperty]
        public string FacebookAPPToken;         //페이북 로그인에서 성공할때 넘어오는 어플 토큰
    }

    //AI타워를 부순 유저의 데이타 리퀘스트
    [Serializable]
    public class Web_ReqMonsterKillReward
    {
        /// <summary>
        /// Request for one monster's kill reward, keyed by AccountID plus the AccountLogin value
        /// that most account requests in this file repeat.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_REQ_MONSTERKILL_REWARD
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;          //서버때문에 BIGINT를 쓸 수 있도록 바꿈, 
        [Newtonsoft.Json.JsonProperty]
        public int AccountLogin;
        /// <summary>
        /// monsterID is a plain int, and this class enforces no range on it.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int monsterID;
    }

    //AI타워를 부순 유저의 데이타 리스트
    [Serializable]
    public class Web_ResMonsterKillReward
    {
        /// <summary>
        /// Reply to Web_ReqMonsterKillReward, returning the kill table and the inventory together
        /// so the client can update both from one message.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_ReQ_MONSTERKILL_REWARD
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;          //서버때문에 BIGINT를 쓸 수 있도록 바꿈, 
        /// <summary>
        /// MobKillList and Inventory start as empty dictionaries, so a reply with nothing added
        /// serializes as {} rather than null. Newtonsoft writes the int keys as JSON object keys in
        /// string form, for example key 7 becomes "7", and parses them back to 7.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public Dictionary<int, stMobKill> MobKillList = new Dictionary<int, stMobKill>();
        [Newtonsoft.Json.JsonProperty]
        public Dictionary<int, stItem> Inventory = new Dictionary<int, stItem>();
    }
    [Serializable]
    public class Web_ReqAdminUserEdit
    {
        /// <summary>
        /// Administrator edit of one account's coin, diamond and inventory values.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int type;
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;          //서버때문에 BIGINT를 쓸 수 있도록 바꿈, 
        /// <summary>
        /// Coin and Diamond are 32-bit ints, so amounts above int.MaxValue (2147483647) cannot be
        /// expressed in this message.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int Coin;
        [Newtonsoft.Json.JsonProperty]
        public int Diamond;
        /// <summary>
        /// Inventory has no initializer, unlike the dictionaries in the kill-reward reply. It stays
        /// null unless the JSON supplies it or code assigns it, so readers must check for null
        /// before iterating.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public Dictionary<int, stItem> Inventory;
    }

    /// <summary>
    /// The time window travels as two strings, not DateTime. Their format is whatever the sender
    /// writes and the receiver parses, and nothing here checks that SendTime comes before
    /// ExpireTime.
    /// </summary>
    [Serializable]
    public class Web_ReqAdminBlocklLog
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;
        [Newtonsoft.Json.JsonProperty]
        public string SendTime;
        [Newtonsoft.Json.JsonProperty]
        public string ExpireTime;
    }
    /// <summary>
    /// Echoes the request's two window strings and adds List. List starts empty, so a window with
    /// no matching block entries still serializes as an empty JSON array.
    /// </summary>
    [Serializable]
    public class Web_ResAdminBlocklLog
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;
        [Newtonsoft.Json.JsonProperty]
        public string SendTime;
        [Newtonsoft.Json.JsonProperty]
        public string ExpireTime;
        [Newtonsoft.Json.JsonProperty]
        public List<CUserBlockLogAdmin> List = new List<CUserBlockLogAdmin>();
    }
    /// <summary>
    /// Mail log request, using the same string-based SendTime and ExpireTime window as
    /// Web_ReqAdminBlocklLog.
    /// </summary>
    [Serializable]
    public class Web_ReqAdminMaillLog
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;
        [Newtonsoft.Json.JsonProperty]
        public string SendTime;
        [Newtonsoft.Json.JsonProperty]
        public string ExpireTime;
    }

    /// <summary>
    /// Mail log reply. List starts empty, so zero matching mails yields [] rather than null.
    /// </summary>
    [Serializable]
    public class Web_ResAdminMaillLog
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;
        [Newtonsoft.Json.JsonProperty]
        public string SendTime;
        [Newtonsoft.Json.JsonProperty]
        public string ExpireTime;
        [Newtonsoft.Json.JsonProperty]
        public List<CMailItemAdmin> List = new List<CMailItemAdmin>();
    }

    /// <summary>
    /// Targets one block by BlockID together with AccountID, so both values are available to
    /// whatever handles the cancellation. BlockMemo travels with the change.
    /// </summary>
    [Serializable]
    public class Web_ReqAdminSetBlockUserCancel
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;          //서버때문에 BIGINT를 쓸 수 있도록 바꿈, 
        [Newtonsoft.Json.JsonProperty]
        public int BlockID;    
        [Newtonsoft.Json.JsonProperty]
        public string BlockMemo;
    }
    /// <summary>
    /// ExpireTime is text here but DateTime in Web_ResAdminFindBlockUser, so the same value changes
    /// representation between setting a block and looking it up.
    /// </summary>
    [Serializable]
    public class Web_ReqAdminSetBlockUser
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;          //서버때문에 BIGINT를 쓸 수 있도록 바꿈, 
        [Newtonsoft.Json.JsonProperty]
        public string BlockMemo;
        [Newtonsoft.Json.JsonProperty]
        public string ExpireTime;
    }
    /// <summary>
    /// Lookup request that carries only the account number.
    /// </summary>
    [Serializable]
    public class Web_ReqAdminFindBlockUser
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;          //서버때문에 BIGINT를 쓸 수 있도록 바꿈, 
        
    }
    /// <summary>
    /// StartTime and ExpireTime are non-nullable DateTime fields. If the server leaves them unset,
    /// they serialize as DateTime.MinValue rather than null, so a missing block is not marked by a
    /// null date.
    /// </summary>
    [Serializable]
    public class Web_ResAdminFindBlockUser
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;          //서버때문에 BIGINT를 쓸 수 있도록 바꿈, 
        [Newtonsoft.Json.JsonProperty]
        public int AccountState;	
        [Newtonsoft.Json.JsonProperty]
        public int BlockID;
        [Newtonsoft.Json.JsonProperty]
        public string BlockMemo;
        [Newtonsoft.Json.JsonProperty]
        public DateTime StartTime;	
        [Newtonsoft.Json.JsonProperty]
        public DateTime ExpireTime;
    }


    /// <summary>
    /// Sends one goods grant to many users at once. userlist is a single string covering every
    /// recipient, and every recipient gets the same GoodsType, Goods and GoodsCount because each is
    /// a single field.
    /// </summary>
    [Serializable]
    public class Web_ReqAdminMaillTiem
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_REQ_ADMIN_MAIL_ITEM
        [Newtonsoft.Json.JsonProperty]
        public string userlist;          //유저리스트 //파싱해서 사용
        [Newtonsoft.Json.JsonProperty]
        public int message;          //메세지 타입 1~3 = > 1000, 1001, 1002, 커스텀
        [Newtonsoft.Json.JsonProperty]
        public int GoodsType;       //파라미터
        [Newtonsoft.Json.JsonProperty]
        public int Goods;       //파라미터
        [Newtonsoft.Json.JsonProperty]
        public int GoodsCount;       //파라미터
        [Newtonsoft.Json.JsonProperty]
        public string SendTime;		//시작날짜
        [Newtonsoft.Json.JsonProperty]
        public string ExpireTime;			//만료날짜
        /// <summary>
        /// GoodsCode is a long while the other goods fields are int, so it can hold table indexes
        /// beyond the 32-bit range.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public long GoodsCode;			//테이블 인덱스 번호
    }

    /// <summary>
    /// Reply to the bulk mail grant that carries only a numeric Result, with no per-user breakdown.
    /// </summary>
    [Serializable]
    public class Web_ResAdminMaillTiem
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_REQ_ADMIN_MAIL_ITEM
        [Newtonsoft.Json.JsonProperty]
        public int Result;              //전송결과
    }


    /// <summary>
    /// Broadcasts current notices and events. Both arrays are allocated with 10 slots whose
    /// elements start at their default value, so slots a sender leaves unfilled still appear in the
    /// JSON and a receiver has to skip them.
    /// </summary>
    [Serializable]
    public class Web_ResServerState
    {

        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_RES_SERVER_STATE
        /// <summary>
        /// The length of 10 applies only to a freshly built instance. When deserializing, the
        /// length comes from the JSON array that was received.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public stNoticeMessage[] msg = new stNoticeMessage[10];		//noticeMeesage
        [Newtonsoft.Json.JsonProperty]
        public stEvent[] EventData = new stEvent[10];                  //eventData

    };


    /// <summary>
    /// Carries nothing beyond type, so the message id alone identifies the notice request.
    /// </summary>
    [Serializable]
    public class Web_AdminReqNotice
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_ADMIN_REQ_NOTICE
    };

    //관리자 공지 변경
    [Serializable]
    public class Web_AdminReqUpdateNotice
    {
        /// <summary>
        /// Replacement notice set from an administrator. It uses the same 10-slot layout as
        /// Web_ResServerState.msg, so an array can be moved between the two without resizing.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_ADMIN_REQ_NOTICE
        [Newtonsoft.Json.JsonProperty]
        public stNoticeMessage[] msg = new stNoticeMessage[10];		//noticeMeesage
    };


    //관리자 이벤트 변경
    [Serializable]
    public class Web_AdminReqUpdateEvent
    {
        /// <summary>
        /// Replacement event set, using the same 10-slot layout as Web_ResServerState.EventData.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_ADMIN_REQ_NOTICE
        [Newtonsoft.Json.JsonProperty]
        public stEvent[] EventData = new stEvent[10];                  //eventData
    };

    //관리자 유저 찾기
    [Serializable]
    public class Web_AdminReqFindUser
    {
        /// <summary>
        /// Looks up a user by the 64-bit AccountID alone.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_ADMIN_REQ_FINDUSR
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;          //서버때문에 BIGINT를 쓸 수 있도록 바꿈, 
    };

    //관리자 유저 찾기
    [Serializable]
    public class Web_AdminResFindUser
    {
        /// <summary>
        /// The reply identifies the account by AccountUID and also gives its mail count and last
        /// login time.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_ADMIN_RES_FINDUSR
        [Newtonsoft.Json.JsonProperty]
        public string AccountNickName;
        [Newtonsoft.Json.JsonProperty]
        public long AccountUID;           //계정고유 UID

        [Newtonsoft.Json.JsonProperty]
        public int nMailCount;                  //우편개수

        /// <summary>
        /// AccountData and AccountAchievement are strings. If they hold JSON text, that text
        /// travels escaped inside a JSON string and the receiver must parse it a second time.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public string AccountData;
        [Newtonsoft.Json.JsonProperty]
        public string AccountAchievement;
        /// <summary>
        /// LoginTime is a non-nullable DateTime, so an account with no recorded login shows
        /// DateTime.MinValue rather than null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public DateTime LoginTime;                           //로그인 타임

    };



    /// <summary>
    /// Differs from Web_LoginGoogle in carrying LoginType instead of the Login outcome flag. The
    /// name, token and MID fields keep the same JSON keys.
    /// </summary>
    [Serializable]
    public class Web_GoogleLogin
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_GOOGLE_LOGIN
        [Newtonsoft.Json.JsonProperty]
        public string AccountName;      //구글로그인에서 성공할때 넘어오는 이름
        [Newtonsoft.Json.JsonProperty]
        public string GoogleAccToken;   //구글 로그인에서 성공할때 넘어오는 계정 토큰
        [Newtonsoft.Json.JsonProperty]
        public string AccountMID;		//해당 계정고유 ID
        [Newtonsoft.Json.JsonProperty]
        public int LoginType;          //로그인타입

    };

    /// <summary>
    /// Facebook counterpart of Web_GoogleLogin, with the extra app token. The JSON keys for
    /// AccountName and AccountMID match the Google message, so common fields line up across both.
    /// </summary>
    [Serializable]
    public class Web_FacebookLogin
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_FACEBOOK_LOGIN
        [Newtonsoft.Json.JsonProperty]
        public string AccountName;		//계정이름
        [Newtonsoft.Json.JsonProperty]
        public string FacebookAccToken;         //페이북 로그인에서 성공할때 넘어오는 계정 토큰
        [Newtonsoft.Json.JsonProperty]
        public string FacebookAPPToken;         //페이북 로그인에서 성공할때 넘어오는 어플 토큰
        [Newtonsoft.Json.JsonProperty]
        public string AccountMID;		//해당 페이스내 유저아이디(이미 존재하는지 체크할때 사용)
        [Newtonsoft.Json.JsonProperty]
        public int LoginType;          //로그인타입 페이스북

    };

    /// <summary>
    /// Returns the account identity together with AccountData as a single string, so any structured
    /// first data is flattened to text by the sender.
    /// </summary>
    [Serializable]
    public class Web_LoginResult
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_LOGIN_RESULT
        [Newtonsoft.Json.JsonProperty]
        public string AccountMID;		//해당 계정고유 ID
        [Newtonsoft.Json.JsonProperty]
        public string AccountNickName;		//닉네임
        [Newtonsoft.Json.JsonProperty]
        public string AccountData;		//첫 데이타

    };


    /// <summary>
    /// version and clientversion are separate ints, so the data build and the client build can
    /// differ within one account-creation request.
    /// </summary>
    [Serializable]
    public class Web_ReqNewAccount
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_REQ_NEW_ACCOUNT
        [Newtonsoft.Json.JsonProperty]
        public int version;             //데이타 버전
        [Newtonsoft.Json.JsonProperty]
        public int clientversion;       //클라이언트 버전
        [Newtonsoft.Json.JsonProperty]
        public string Name;		        //계정이름
        [Newtonsoft.Json.JsonProperty]
        public string AccountMID;		//해당 계정고유 ID

    };

    /// <summary>
    /// Test reply. Resultlist starts empty, so a test that adds nothing still serializes as [].
    /// </summary>
    [Serializable]
    public class Web_TestResult
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_TEST
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;		        //계정고유번호
        [Newtonsoft.Json.JsonProperty]
        public List<int> Resultlist = new List<int>();
    };


    /// <summary>
    /// AccountID is a long. Narrowing it to int on the receiving side would lose any value above
    /// int.MaxValue.
    /// </summary>
    [Serializable]
    public class Web_ResNewAccount
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_RES_NEW_ACCOUNT
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;		        //계정고유번호
        [Newtonsoft.Json.JsonProperty]
        public string AccountPwd;           //계정 비밀번호 => 구글로그인에서 성공할때 넘어오는 계정 토큰
        [Newtonsoft.Json.JsonProperty]
        public string Name;		            //계정이름
    };


    /// <summary>
    /// Identifies the account three ways: AccountID, the Account string and AccountMID. Which one
    /// is used for the lookup is decided by the handling code, not by this class.
    /// </summary>
    [Serializable]
    public class Web_ReqLoginAccount
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_REQ_LOGON_ACCOUNT
        [Newtonsoft.Json.JsonProperty]
        public int version;             //데이타 버전
        [Newtonsoft.Json.JsonProperty]
        public int clientversion;       //클라이언트 버전
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;              //서버때문에 BIGINT를 쓸 수 있도록 바꿈, 
        [Newtonsoft.Json.JsonProperty]
        public string Account;              //=> 구글로그인에서 성공할때 넘어오는 이름
        [Newtonsoft.Json.JsonProperty]
        public string AccountMID;		//해당 계정고유 ID
    };

    /// <summary>
    /// Login reply with the account number and name only.
    /// </summary>
    [Serializable]
    public class Web_ResLoginAccount
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_RES_LOGON_ACCOUNT
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;          //서버때문에 BIGINT를 쓸 수 있도록 바꿈, 
        [Newtonsoft.Json.JsonProperty]
        public string Name;		        //계정이름
    };


    /// <summary>
    /// General failure reply. Error is a numeric code and strerr is free text, so a receiver can
    /// branch on Error and show strerr.
    /// </summary>
    [Serializable]
    public class Web_Error
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_ERROR
        [Newtonsoft.Json.JsonProperty]
        public int Error;               //에러 번호
        [Newtonsoft.Json.JsonProperty]
        public string strerr;           //에러 메세지
    };

    /// <summary>
    /// Nickname change request. The matching reply, Web_ResNickName, echoes NickName and adds
    /// nDiamond and NickNameResult.
    /// </summary>
    [Serializable]
    public class Web_ReqNickName
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_REQ_NICK_NAME
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;          //서버때문에 BIGINT를 쓸 수 있도록 바꿈, 
        [Newtonsoft.Json.JsonProperty]
        public int AccountLogin;
        [Newtonsoft.Json.JsonProperty]
        public int UseDiamond;
        [Newtonsoft.Json.JsonProperty]
        public string NickName;
    }

    /// <summary>
    /// The reply carries NickNameResult as an int code rather than a bool, so more than two
    /// outcomes can be reported.
    /// </summary>
    [Serializable]
    public class Web_ResNickName
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_RES_NICK_NAME
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;          //서버때문에 BIGINT를 쓸 수 있도록 바꿈, 
        [Newtonsoft.Json.JsonProperty]
        public string NickName;
        [Newtonsoft.Json.JsonProperty]
        public int nDiamond;
        [Newtonsoft.Json.JsonProperty]
        public int NickNameResult;      //결과
    };



    /// <summary>
    /// One reply carries both the war rewards and the current notices and events. RewardBox and
    /// RewardLevel have 4 slots, while msg and EventData have 10.
    /// </summary>
    [Serializable]
    public class Web_ResWarReward
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_RES_WAR_REWARD
        [Newtonsoft.Json.JsonProperty]
        public int BoxSlot;           //원하는 슬롯번호를 보낼수 있게 구조수정
        [Newtonsoft.Json.JsonProperty]
        public int MissionPoint;
        /// <summary>
        /// These two event flags are plain ints, and their values are written and read elsewhere.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int LaunchingEvent_180400_Win;                         //이벤트 플래그
        [Newtonsoft.Json.JsonProperty]
        public int LaunchingEvent_180400_UseCoin;                        //이벤트 플래그    
        [Newtonsoft.Json.JsonProperty]
        public int nBotMode;
        [Newtonsoft.Json.JsonProperty]
        public int MinLevel;
        [Newtonsoft.Json.JsonProperty]
        public int MaxLevel;
        /// <summary>
        /// On a freshly built instance, any index used with RewardBox or RewardLevel must be 0 to
        /// 3, or indexing throws IndexOutOfRangeException.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int[] RewardBox = new int[4];           //원하는 슬롯번호를 보낼수 있게 구조수정
        [Newtonsoft.Json.JsonProperty]
        public int[] RewardLevel = new int[4];         //원하는 슬롯번호를 보낼수 있게 구조수정
        [Newtonsoft.Json.JsonProperty]
        public stNoticeMessage[] msg = new stNoticeMessage[10];		//noticeMeesage
        [Newtonsoft.Json.JsonProperty]
        public stEvent[] EventData = new stEvent[10];                  //eventData

    };

    /// <summary>
    /// Account data request that carries nothing beyond type.
    /// </summary>
    [Serializable]
    public class Web_ReqAccountData
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_REQ_ACCOUNT_DATA
    };

    /// <summary>
    /// Full account snapshot sent to the client: identity, login and block state, the saved data
    /// strings, a level range, mail, notices and events.
    /// </summary>
    [Serializable]
    public class Web_ResAccountData
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_RES_ACCOUNT_DATA
        [Newtonsoft.Json.JsonProperty]
        public string AccountMID;		//해당 계정고유 ID
        [Newtonsoft.Json.JsonProperty]
        public string AccountNickName;
        [Newtonsoft.Json.JsonProperty]
        public long AccountUID;         //계정고유 UID
        [Newtonsoft.Json.JsonProperty]
        public int AccountLogin;                //로그인상태
        [Newtonsoft.Json.JsonProperty]
        public int AccountState;                //정지상태
        [Newtonsoft.Json.JsonProperty]
        public string AccountData;
        [Newtonsoft.Json.JsonProperty]
        public string AccountAchievement;
        [Newtonsoft.Json.JsonProperty]
        public DateTime LoginTime;                           //로그인 타임
        /// <summary>
        /// MinLevel and MaxLevel are sent as two separate ints, and nothing here checks that
        /// MinLevel is not greater than MaxLevel.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int MinLevel;
        [Newtonsoft.Json.JsonProperty]
        public int MaxLevel;
        /// <summary>
        /// MailItem starts empty, while NoticeMessage and EventData start with 10 default slots. An
        /// empty mailbox therefore serializes as [], but unfilled notice and event slots still
        /// appear as default entries.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public List<CMailItem> MailItem = new List<CMailItem>();
        [Newtonsoft.Json.JsonProperty]
        public stNoticeMessage[] NoticeMessage = new stNoticeMessage[10];		//noticeMeesage
        [Newtonsoft.Json.JsonProperty]
        public stEvent[] EventData = new stEvent[10];                  //eventData

    };


    //관리자용
    [Serializable]
    public class Web_AdminUpdateAccountData
    {
        /// <summary>
        /// Administrator overwrite of AccountData. It keys the account by AccountUID rather than
        /// the AccountID used by most requests here, so the JSON key differs.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_ADMIN_UPDATE_ACCOUNT_DATA
        [Newtonsoft.Json.JsonProperty]
        public long AccountUID;					        // now account user
        [Newtonsoft.Json.JsonProperty]
        public string AccountData;
    }

    [Serializable]
    public class Web_AccountDataBackUp
    {
        /// <summary>
        /// Saves both AccountData and AccountAchievement as whole strings for the account in
        /// AccountUID.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_ACCOUNT_SAVE
        [Newtonsoft.Json.JsonProperty]
        public long AccountUID;					        // now account user
        [Newtonsoft.Json.JsonProperty]
        public string AccountData;
        [Newtonsoft.Json.JsonProperty]
        public string AccountAchievement;
    }


    [Serializable]
    public class Web_ReqMailList
    {
        /// <summary>
        /// Requests one page of mail for an account.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_REQ_MAIL_LIST
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;          //서버때문에 BIGINT를 쓸 수 있도록 바꿈, 
        [Newtonsoft.Json.JsonProperty]
        public int page;                //메일 리스트 10개씩
    }

    [Serializable]
    public class Web_ResMailList
    {
        /// <summary>
        /// The mail list reply carries only count and page and holds no mail entries itself.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_RES_MAIL_LIST
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;          //서버때문에 BIGINT를 쓸 수 있도록 바꿈, 
        [Newtonsoft.Json.JsonProperty]
        public int count;                //현재 보여지는 개수
        [Newtonsoft.Json.JsonProperty]
        public int page;                //메일 리스트 10개씩
    }


    /// <summary>
    /// Shop request that carries Diamond and RefreshCount together with Shoptype.
    /// </summary>
    [Serializable]
    public class Web_ReqShopList
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_REQ_SHOP_LIST
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;          //서버때문에 BIGINT를 쓸 수 있도록 바꿈, 
        [Newtonsoft.Json.JsonProperty]
        public int AccountLogin;
        [Newtonsoft.Json.JsonProperty]
        public int Shoptype;
        [Newtonsoft.Json.JsonProperty]
        public int Diamond;
        [Newtonsoft.Json.JsonProperty]
        public int RefreshCount;
    }

    /// <summary>
    /// Shop reply. ShopItem starts empty, so a shop with no items serializes as []. limitTime is a
    /// non-nullable DateTime.
    /// </summary>
    [Serializable]
    public class Web_ResShopList
    {
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_RES_SHOP_LIST
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;          //서버때문에 BIGINT를 쓸 수 있도록 바꿈, 
        [Newtonsoft.Json.JsonProperty]
        public int Shoptype;			//상점 타입
        [Newtonsoft.Json.JsonProperty]
        public DateTime limitTime;      //상점 시간
        [Newtonsoft.Json.JsonProperty]
        public int Refresh;
        [Newtonsoft.Json.JsonProperty]
        public int TotalDiamond;
        [Newtonsoft.Json.JsonProperty]
        public List<stItem> ShopItem = new List<stItem>();
    }




    [Serializable]
    public class Web_ReqBuyItem
    {
        /// <summary>
        /// BuyItem and BuyCount are passed on as sent. This class applies no range to them, so any
        /// limits are applied by the code that handles the message.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int type;         
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;          //서버때문에 BIGINT를 쓸 수 있도록 바꿈, 
        [Newtonsoft.Json.JsonProperty]
        public int AccountLogin;
        [Newtonsoft.Json.JsonProperty]
        public int Shoptype;
        [Newtonsoft.Json.JsonProperty]
        public int BuyItem;
        [Newtonsoft.Json.JsonProperty]
        public int BuyCount;


    }

    [Serializable]
    public class Web_ReqOpenBox
    {
        /// <summary>
        /// Box opening request that names only the account and an int BoxType.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int type;         
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;          //서버때문에 BIGINT를 쓸 수 있도록 바꿈, 
        [Newtonsoft.Json.JsonProperty]
        public int AccountLogin;
        [Newtonsoft.Json.JsonProperty]
        public int BoxType;
    }

    [Serializable]
    public class Web_ReqOpenBoxWarReward
    {
        /// <summary>
        /// OpenNow is an int rather than a bool, so it travels as a number in the JSON.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int type;
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;          //서버때문에 BIGINT를 쓸 수 있도록 바꿈, 
        [Newtonsoft.Json.JsonProperty]
        public int AccountLogin;
        [Newtonsoft.Json.JsonProperty]
        public int BoxSlot;
        [Newtonsoft.Json.JsonProperty]
        public int OpenNow;
    }

    [Serializable]
    public class Web_ResOpenBoxWarReward
    {
        /// <summary>
        /// Inventory has no initializer and stays null until assigned. RewardBox and RewardBoxTime
        /// are both sized 4 at construction, and any index used with them must be 0 to 3.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int type;         
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;          //서버때문에 BIGINT를 쓸 수 있도록 바꿈, 
        [Newtonsoft.Json.JsonProperty]
        public Dictionary<int, stItem> Inventory;
        [Newtonsoft.Json.JsonProperty]
        public int nDiamond;
        [Newtonsoft.Json.JsonProperty]
        public int nCoin;
        [Newtonsoft.Json.JsonProperty]
        public int MissionPoint;
        /// <summary>
        /// MissionBoxTime and every unset RewardBoxTime entry serialize as DateTime.MinValue, never
        /// as null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public DateTime MissionBoxTime;
        [Newtonsoft.Json.JsonProperty]
        public int[] RewardBox = new int[4];
        [Newtonsoft.Json.JsonProperty]
        public DateTime[] RewardBoxTime = new DateTime[4];
    }

    //백업테스트
    [Serializable]
    public class Web_UpdateInventory
    {
        /// <summary>
        /// Pushes inventory and currency totals for an account. As with the box reply, Inventory
        /// stays null until assigned.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int type;
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;          //서버때문에 BIGINT를 쓸 수 있도록 바꿈, 
        [Newtonsoft.Json.JsonProperty]
        public Dictionary<int, stItem> Inventory;
        [Newtonsoft.Json.JsonProperty]
        public int nDiamond;
        [Newtonsoft.Json.JsonProperty]
        public int nCoin;
        /// <summary>
        /// This event flag is an int and is carried next to the currency totals in the same
        /// message.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int LaunchingEvent_180400_UseCoin;					
    }

    [Serializable]
    public class Web_CardLevelUp
    {
        /// <summary>
        /// Card level-up request that names the card by CardIndex and carries LevelUp as an int.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int type;         
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;          //서버때문에 BIGINT를 쓸 수 있도록 바꿈, 
        [Newtonsoft.Json.JsonProperty]
        public int AccountLogin;
        [Newtonsoft.Json.JsonProperty]
        public int CardIndex;
        [Newtonsoft.Json.JsonProperty]
        public int LevelUp;
    }

    [Serializable]
    public class Web_OpenCardSlot
    {
        /// <summary>
        /// Requests opening one card slot, given by CardSlot.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int type;
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;          //서버때문에 BIGINT를 쓸 수 있도록 바꿈, 
        [Newtonsoft.Json.JsonProperty]
        public int AccountLogin;
        [Newtonsoft.Json.JsonProperty]
        public int CardSlot;
    }

    [Serializable]
    public class Web_UpdateCardList
    {
        /// <summary>
        /// Sends the equipped card number and three int lists. All three lists start empty, so a
        /// list the sender does not fill serializes as [].
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int type;
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;          //서버때문에 BIGINT를 쓸 수 있도록 바꿈, 
        [Newtonsoft.Json.JsonProperty]
        public int AccountLogin;
        [Newtonsoft.Json.JsonProperty]
        public int nUseCardInventory;               //장착된 카드번호
        [Newtonsoft.Json.JsonProperty]
        public List<int> InventoryEquip = new List<int>();
        [Newtonsoft.Json.JsonProperty]
        public List<int> InventoryCard_1 = new List<int>();
        [Newtonsoft.Json.JsonProperty]
        public List<int> InventoryCard_2 = new List<int>();
    }

    [Serializable]
    public class Web_UpdateWarReward
    {
        /// <summary>
        /// One match result: added coin and trophies, kill, death, win, MVP and mission counters,
        /// the level, and the per-monster kill table.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int type;         
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;          //서버때문에 BIGINT를 쓸 수 있도록 바꿈, 
        [Newtonsoft.Json.JsonProperty]
        public int AccountLogin;
        [Newtonsoft.Json.JsonProperty]
        public int addCoin;
        [Newtonsoft.Json.JsonProperty]
        public int addTrophy;
        [Newtonsoft.Json.JsonProperty]
        public int KillUser;
        [Newtonsoft.Json.JsonProperty]
        public int KillMob;
        [Newtonsoft.Json.JsonProperty]
        public int KillTower;
        [Newtonsoft.Json.JsonProperty]
        public int Dead;
        [Newtonsoft.Json.JsonProperty]
        public int Win;
        [Newtonsoft.Json.JsonProperty]
        public int Mvp;
        [Newtonsoft.Json.JsonProperty]
        public int Mission;
        [Newtonsoft.Json.JsonProperty]
        public int Level;
        /// <summary>
        /// MobKillList starts empty. Its int keys are written as JSON strings, so key 12 appears as
        /// "12".
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public Dictionary<int, stMobKill> MobKillList = new Dictionary<int, stMobKill>();


    }

    [Serializable]
    public class Web_UpdateMobKillCount
    {
        /// <summary>
        /// Carries only the per-monster kill table, separate from the rest of the war result.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_PLAY_RESULT
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;          //서버때문에 BIGINT를 쓸 수 있도록 바꿈, 
        [Newtonsoft.Json.JsonProperty]
        public Dictionary<int, stMobKill> MobKillList = new Dictionary<int, stMobKill>();
    }

    [Serializable]
    public class Web_ReqAchievementList
    {
        /// <summary>
        /// Achievement list request with the usual AccountID and AccountLogin pair.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int type;         
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;          //서버때문에 BIGINT를 쓸 수 있도록 바꿈, 
        [Newtonsoft.Json.JsonProperty]
        public int AccountLogin;
    }

    [Serializable]
    public class Web_ResAchievementList
    {
        /// <summary>
        /// AchievementList is one string. If it holds JSON, the receiver must parse it a second
        /// time after the outer message.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int type;         
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;          //서버때문에 BIGINT를 쓸 수 있도록 바꿈, 
        [Newtonsoft.Json.JsonProperty]
        public string AchievementList;
    }

    [Serializable]
    public class Web_ReqAchievementReward
    {
        /// <summary>
        /// Reward claim for one achievement, picked by AchievementID and Step.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int type;         
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;          //서버때문에 BIGINT를 쓸 수 있도록 바꿈, 
        [Newtonsoft.Json.JsonProperty]
        public int AccountLogin;
        [Newtonsoft.Json.JsonProperty]
        public int AchievementID;      //업적번호
        [Newtonsoft.Json.JsonProperty]
        public int Step;      //업적 스탭
    }


    [Serializable]
    public class Web_ResAchievementReward
    {
        /// <summary>
        /// Returns the updated achievement string together with Coin and Diamond, so both
        /// currencies come back in the same reply as the list.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int type;         
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;          //서버때문에 BIGINT를 쓸 수 있도록 바꿈, 
        [Newtonsoft.Json.JsonProperty]
        public string AchievementList;
        [Newtonsoft.Json.JsonProperty]
        public int Coin;
        [Newtonsoft.Json.JsonProperty]
        public int Diamond;

    }

    [Serializable]
    public class Web_ReqRankList
    {
        /// <summary>
        /// Count and Page select the part of the ranking to return, and Level travels with them as
        /// a further int.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int type;
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;          //서버때문에 BIGINT를 쓸 수 있도록 바꿈, 
        [Newtonsoft.Json.JsonProperty]
        public int Count;
        [Newtonsoft.Json.JsonProperty]
        public int Page;
        [Newtonsoft.Json.JsonProperty]
        public int Level;
    }

    [Serializable]
    public class Web_ResRankList
    {
        /// <summary>
        /// RankList and RankMine are strings. Any structure they hold is text that the receiver has
        /// to parse itself.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int type;
        [Newtonsoft.Json.JsonProperty]
        public string RankList;
        [Newtonsoft.Json.JsonProperty]
        public string RankMine;
    }

    [Serializable]
    public class Web_ReqAdmission
    {
        /// <summary>
        /// Admission request carrying Trophy and Coin values alongside the account.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int type;         
        [Newtonsoft.Json.JsonProperty]
        public long AccountID;          //서버때문에 BIGINT를 쓸 수 있도록 바꿈, 
        [Newtonsoft.Json.JsonProperty]
        public int AccountLogin;
        [Newtonsoft.Json.JsonProperty]
        public int Trophy;
        [Newtonsoft.Json.JsonProperty]
        public int Coin;
    }

    [Serializable]
    public class Web_ReqAdReward
    {
        /// <summary>
        /// Keys the account by AccountUID, like the administrator and backup messages, rather than
        /// AccountID.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_REQ_AD_REWARD
        [Newtonsoft.Json.JsonProperty]
        public long AccountUID;                  //보상유저 UID
        [Newtonsoft.Json.JsonProperty]
        public int AccountLogin;            //서버 로그인 여부 
        [Newtonsoft.Json.JsonProperty]
        public int Grade;               //보상 동영상 버튼 타입(돈 골드 다이야)
        [Newtonsoft.Json.JsonProperty]
        public int Gold;               //보상 동영상 버튼 타입(돈 골드 다이야금액)
    }

    [Serializable]
    public class Web_ResAdReward
    {
        /// <summary>
        /// Returns totals and increments as separate fields. ADTime is a non-nullable DateTime and
        /// serializes as DateTime.MinValue when unset.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int type;                //ID_RES_AD_REWARD
        [Newtonsoft.Json.JsonProperty]
        public long AccountUID;       //보상유저 UID
        [Newtonsoft.Json.JsonProperty]
        public int TotalGold;           //보상 골드
        [Newtonsoft.Json.JsonProperty]
        public int TotalDiamond;        //보상 다이몬드
        [Newtonsoft.Json.JsonProperty]
        public DateTime ADTime;         //ad제한시간
        [Newtonsoft.Json.JsonProperty]
        public int AddGold;           //추가 골드
        [Newtonsoft.Json.JsonProperty]
        public int AddDiamond;          //추가 다이몬드
    }


}
