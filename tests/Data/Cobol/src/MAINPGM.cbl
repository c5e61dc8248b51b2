       IDENTIFICATION DIVISION.
       PROGRAM-ID. MAINPGM.
       DATA DIVISION.
       WORKING-STORAGE SECTION.
       COPY CUSTREC.
       01  WS-COUNT             PIC 9(4) COMP VALUE 0.
       01  WS-NEVER-USED        PIC X(8).
       01  WS-STATUS            PIC XX.
       PROCEDURE DIVISION.
       MAIN-PARA.
           MOVE 1 TO M-CUST-ID
           PERFORM COUNT-PARA
           CALL 'SUBA' USING M-CUSTOMER WS-STATUS
           CALL 'SUBB' USING BY CONTENT WS-COUNT
           IF WS-STATUS = '00'
               DISPLAY M-CUST-NAME
           END-IF
           STOP RUN.
       COUNT-PARA.
           ADD 1 TO WS-COUNT.
