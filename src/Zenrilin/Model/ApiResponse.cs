using System;

namespace Zenrilin.Model
{
    /// <summary>
    /// 서버 API 응답
    /// </summary>
    public class ApiResponse
    {
        /// <summary>
        /// 서버 API 실행 완료 코드
        /// @see StatusCode
        /// </summary>
        public int code;

        /// <summary>
        /// 서버 API 실행 완료 메시지
        /// </summary>
        public string msg;

        /// <summary>
        ///  서버 API 실행으로 인해 변경된 게임 전반 정보
        ///  서버 API 종류에 따라 포함되지 않을 수 있다.
        /// </summary>
        public ResultModifyContainer modifyData;

        /// <summary>
        /// Optional in a response; may be null when the API sends no daily event.
        /// </summary>
        public DailyEvent dailyEvent;

        /// <summary>
        /// 서버 로직 처리중 발생한 예외 관련정보
        /// </summary>
        public Exception innerException;
    }

    /// <summary>
    /// 서버 API 응답
    /// </summary>
    /// <typeparam name="T">응답 결과</typeparam>
    public class ApiResponse<T>
    {
        /// <summary>
        /// 서버 API 실행 완료 코드.
        /// @see StatusCode
        /// </summary>
        public int code;

        /// <summary>
        /// 서버 API 실행 완료 메시지
        /// </summary>
        public string msg;

        /// <summary>
        /// 서버 API 결과 데이터
        /// </summary>
        public T result;

        /// <summary>
        ///  서버 API 실행으로 인해 변경된 게임 전반 정보
        ///  서버 API 종류에 따라 포함되지 않을 수 있다.
        /// </summary>
        public ResultModifyContainer modifyData;

        /// <summary>
        /// Optional in a response, as in the non-generic ApiResponse.
        /// </summary>
        public DailyEvent dailyEvent;

        /// <summary>
        /// 서버 로직 처리중 발생한 예외 관련 정보
        /// </summary>
        public Exception innerException;
    }

    /// <summary>
    /// Maintenance window as two long timestamps, beginDtm and endDtm.
    /// </summary>
    public class ServerMaintainStatus
    {
        public long beginDtm;
        public long endDtm;
    }
}
